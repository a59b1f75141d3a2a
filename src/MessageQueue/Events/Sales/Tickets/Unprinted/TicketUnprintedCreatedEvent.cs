/*
 * Records that a ticket has been registered as unprinted. Unlike the other unprinted-ticket
 * events, it takes no actor or event time: it passes gaveUpAt as both GaveUpAt and At, and
 * TicketUnprintedActor.System() as the actor. On top of the base fields it adds the ticket's
 * creation time, the time printing was due, and flags for ticket flow and partial printing.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Tickets.Unprinted
{
    [ProtoContract]
    public class TicketUnprintedCreatedEvent : TicketUnprintedEventBase
    {
        public TicketUnprintedCreatedEvent() { }

        /// <summary>
        /// For a ticket given up at time T, the base receives At = T and an actor whose Source is
        /// System, with null AdminUserId and Name.
        /// </summary>
        public TicketUnprintedCreatedEvent(
            Guid ticketUnprintedId,
            Guid tenantId,
            Guid outletId,
            Guid ticketId,
            long ticketNumber,
            TicketUnprintedSources source,
            TicketUnprintedReasons reason,
            TicketUnprintedStatuses status,
            DateTime gaveUpAt,
            DateTime ticketCreated,
            DateTime printDueAt,
            bool isUsingTicketFlow,
            bool isPartiallyPrinted)
            : base(ticketUnprintedId, tenantId, outletId, ticketId, ticketNumber, source, reason, status, gaveUpAt, gaveUpAt, TicketUnprintedActor.System())
        {
            TicketCreated = ticketCreated;
            PrintDueAt = printDueAt;
            IsUsingTicketFlow = isUsingTicketFlow;
            IsPartiallyPrinted = isPartiallyPrinted;
        }

        [ProtoMember(1)]
        public DateTime TicketCreated { get; set; }
        [ProtoMember(2)]
        public DateTime PrintDueAt { get; set; }
        [ProtoMember(3)]
        public bool IsUsingTicketFlow { get; set; }
        [ProtoMember(4)]
        public bool IsPartiallyPrinted { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
