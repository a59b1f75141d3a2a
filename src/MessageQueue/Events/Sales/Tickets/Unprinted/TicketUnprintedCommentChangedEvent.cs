/*
 * Records that a comment on an unprinted ticket changed. Every shared ticket field, including the
 * actor and the event time At, goes through to TicketUnprintedEventBase, and this class adds only
 * the comment's ID. It is at DTO version 1.0 with no sub-versions.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Tickets.Unprinted
{
    [ProtoContract]
    public class TicketUnprintedCommentChangedEvent : TicketUnprintedEventBase
    {
        public TicketUnprintedCommentChangedEvent() { }

        public TicketUnprintedCommentChangedEvent(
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
            TicketUnprintedActor actor,
            Guid commentId)
            : base(ticketUnprintedId, tenantId, outletId, ticketId, ticketNumber, source, reason, status, gaveUpAt, at, actor)
        {
            CommentId = commentId;
        }

        /// <summary>
        /// Identifies the comment that changed. The comment text itself is not carried.
        /// </summary>
        [ProtoMember(1)]
        public Guid CommentId { get; set; }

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
