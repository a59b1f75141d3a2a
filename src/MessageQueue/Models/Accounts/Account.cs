/*
 * Protobuf-serializable account record carried over the message queue, with a full constructor for
 * senders and an empty one that serializers can fill through the setters.
 */
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Accounts
{
    [ProtoContract]
    public class Account : IMessageQueueDto, IVersionableDto
    {
        public Account(Guid id, Guid tenantId, DateTime created, DateTime modified, string name, string number, string description, DateTime? deleted)
        {
            Id = id;
            TenantId = tenantId;
            Created = created;
            Modified = modified;
            Name = name;
            Number = number;
            Description = description;
            Deleted = deleted;
        }

        public Account()
        {
        }

        /// <summary>
        /// ProtoMember numbers are the wire field tags; changing or reusing one breaks reading
        /// messages already written.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public Guid TenantId { get; set; }

        [ProtoMember(3)]
        public DateTime Created { get; set; }

        [ProtoMember(4)]
        public DateTime Modified { get; set; }

        [ProtoMember(5)]
        public string Name { get; set; }

        [ProtoMember(6)]
        public string Number { get; set; }

        [ProtoMember(7)]
        public string Description { get; set; }

        [ProtoMember(8)]
        public DateTime? Deleted { get; set; }

        /// <summary>
        /// Reports a fixed schema version of 1.0 for this DTO.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
    }
}
