/*
 * Message-queue contract that records one ticket by TicketId for a checkout, with that ticket's
 * status and an optional preparation time. Newtonsoft builds it through the marked constructor and
 * protobuf-net through the private empty one. It reports DTO version 1.0.
 */
using System;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts
{
    [ProtoContract]
    public class CheckoutTicket : IMessageQueueDto
    {
        [JsonConstructor]
        public CheckoutTicket(Guid id, DateTime created, DateTime modified, Guid ticketId, TicketStatuses status, TimeSpan? preparationTime)
        {
            Id = id;
            Created = created;
            Modified = modified;
            TicketId = ticketId;
            Status = status;
            PreparationTime = preparationTime;
        }

        private CheckoutTicket()
        {
        }
        
        [ProtoMember(1)]
        public Guid Id { get; set; }
        [ProtoMember(2)]
        public DateTime Created { get; set; }
        [ProtoMember(3)]
        public DateTime Modified { get; set; }
        /// <summary>
        /// TicketId points to the ticket itself, while Id identifies this entry.
        /// </summary>
        [ProtoMember(4)]
        public Guid TicketId { get; set; }
        [ProtoMember(5)]
        public TicketStatuses Status { get; set; }
        /// <summary>
        /// A null PreparationTime means no time was given.
        /// </summary>
        [ProtoMember(6)]
        public TimeSpan? PreparationTime { get; set; }

        public Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
    }
}
