/*
 * Records that an unprinted ticket moved from one status to another. The new status goes to the
 * base class's Status, while the previous one is kept here in FromStatus together with the ID of
 * the timeline entry for the change. It is at version 1.0 with no sub-versions.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Tickets.Unprinted
{
    [ProtoContract]
    public class TicketUnprintedStatusChangedEvent : TicketUnprintedEventBase
    {
        public TicketUnprintedStatusChangedEvent() { }

        public TicketUnprintedStatusChangedEvent(
            Guid ticketUnprintedId,
            Guid tenantId,
            Guid outletId,
            Guid ticketId,
            long ticketNumber,
            TicketUnprintedSources source,
            TicketUnprintedReasons reason,
            TicketUnprintedStatuses fromStatus,
            TicketUnprintedStatuses status,
            DateTime gaveUpAt,
            DateTime at,
            TicketUnprintedActor actor,
            Guid timelineEntryId)
            : base(ticketUnprintedId, tenantId, outletId, ticketId, ticketNumber, source, reason, status, gaveUpAt, at, actor)
        {
            // fromStatus comes before status in the parameter list and both have the same type, so
            // swapping the two arguments compiles but reverses the recorded transition.
            FromStatus = fromStatus;
            TimelineEntryId = timelineEntryId;
        }

        [ProtoMember(1)]
        public TicketUnprintedStatuses FromStatus { get; set; }
        [ProtoMember(2)]
        public Guid TimelineEntryId { get; set; }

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
