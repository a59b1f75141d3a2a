/*
 * Describes who acted on an unprinted ticket: an optional admin user ID, an optional display name
 * and a source. It is a nested protobuf contract rather than an event, and it serves as the Actor
 * of the unprinted-ticket events.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Tickets.Unprinted
{
    [ProtoContract]
    public class TicketUnprintedActor
    {
        public TicketUnprintedActor() { }

        public TicketUnprintedActor(Guid? adminUserId, string? name, TicketUnprintedActorSources source)
        {
            AdminUserId = adminUserId;
            Name = name;
            Source = source;
        }

        [ProtoMember(1)]
        public Guid? AdminUserId { get; set; }
        [ProtoMember(2)]
        public string? Name { get; set; }
        [ProtoMember(3)]
        public TicketUnprintedActorSources Source { get; set; }

        /// <summary>
        /// Builds an actor with null AdminUserId and Name and Source set to System.
        /// TicketUnprintedCreatedEvent uses it as its actor.
        /// </summary>
        public static TicketUnprintedActor System()
        {
            return new TicketUnprintedActor
            {
                Source = TicketUnprintedActorSources.System
            };
        }
    }
}
