/*
 * Holds the fields shared by every unprinted-ticket event: the IDs of the unprinted record,
 * tenant, outlet and ticket, the ticket number, source, reason and current status, when printing
 * was given up, when the event happened, and who caused it. Derived events pass these through the
 * protected constructor and add their own fields.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Tickets.Unprinted
{
    public abstract class TicketUnprintedEventBase : BaseEvent
    {
        /// <summary>
        /// Lets derived classes offer empty constructors that chain here without arguments.
        /// </summary>
        protected TicketUnprintedEventBase() { }

        protected TicketUnprintedEventBase(
            Guid ticketUnprintedId,
            Guid tenantId,
            Guid outletId,
            Guid ticketId,
            long ticketNumber,
            TicketUnprintedSources source,
            TicketUnprintedReasons reason,
            TicketUnprintedStatuses status,
            DateTime gaveUpAt,
            DateTime at,
            TicketUnprintedActor actor)
        {
            TicketUnprintedId = ticketUnprintedId;
            TenantId = tenantId;
            OutletId = outletId;
            TicketId = ticketId;
            TicketNumber = ticketNumber;
            Source = source;
            Reason = reason;
            Status = status;
            GaveUpAt = gaveUpAt;
            At = at;
            Actor = actor;
        }

        public Guid TicketUnprintedId { get; set; }
        public Guid TenantId { get; set; }
        public Guid OutletId { get; set; }
        public Guid TicketId { get; set; }
        public long TicketNumber { get; set; }
        public TicketUnprintedSources Source { get; set; }
        public TicketUnprintedReasons Reason { get; set; }
        /// <summary>
        /// Holds the status after the event. TicketUnprintedStatusChangedEvent keeps the earlier
        /// one in FromStatus.
        /// </summary>
        public TicketUnprintedStatuses Status { get; set; }
        public DateTime GaveUpAt { get; set; }
        /// <summary>
        /// Records when this event happened, while GaveUpAt stays the time printing was abandoned.
        /// On creation the two are equal.
        /// </summary>
        public DateTime At { get; set; }
        public TicketUnprintedActor Actor { get; set; }
    }
}
