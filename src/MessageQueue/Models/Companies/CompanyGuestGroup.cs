/*
 * Pairs a record id with a guest group id in a message readable by protobuf and Newtonsoft JSON.
 */
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Companies {
    [ProtoContract]
    public class CompanyGuestGroup {
        [JsonConstructor]
        public CompanyGuestGroup(Guid id, Guid guestGroupId) {
            Id = id;
            GuestGroupId = guestGroupId;
        }

        /// <summary>
        /// Lets protobuf-net build an empty instance before it sets the properties.
        /// </summary>
        public CompanyGuestGroup() { }

        [ProtoMember(1)]
        public Guid Id { get; set; }
        [ProtoMember(2)]
        public Guid GuestGroupId { get; set; }
    }
}
