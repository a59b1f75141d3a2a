/*
 * Asks for one or more prints to be sent to a printer, optionally with a shared header and the
 * ticket they belong to. The single-print constructors wrap the Print in a one-item list, and the
 * constructors without a header leave HeaderInfo null. ForTicket is chained onto a new event to
 * set the ticket fields. GetSubVersions reports the distinct DTO versions of the contained prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Printing;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events
{
    [ProtoContract]
    public class PrintEvent : BaseEvent
    {
        [JsonConstructor]
        public PrintEvent(Guid printerId, List<Print> prints, PrintHeaderInfo headerInfo)
        {
            PrinterId = printerId;
            Prints = prints;
            HeaderInfo = headerInfo;
        }

        public PrintEvent(Guid printerId, Print print, PrintHeaderInfo headerInfo)
        {
            PrinterId = printerId;
            // A single print becomes a one-element list, so consumers read Prints the same way
            // whichever constructor was used.
            Prints = new List<Print>() { print };
            HeaderInfo = headerInfo;
        }
        public PrintEvent(Guid printerId, List<Print> prints)
        {
            PrinterId = printerId;
            Prints = prints;
        }

        public PrintEvent(Guid printerId, Print print)
        {
            PrinterId = printerId;
            Prints = new List<Print>() { print };
        }

        public PrintEvent()
        {

        }

        [ProtoMember(1)]
        public Guid PrinterId { get; set; }

        [ProtoMember(2)]
        public List<Print> Prints { get; set; }

        /// <summary>
        /// Header that is present on top of each print
        /// </summary>
        [ProtoMember(3)]
        public PrintHeaderInfo HeaderInfo { get; set; }

        /// <summary>
        /// If set, indicates which ticket and sub-tickets (child tickets) are being printed.
        /// </summary>
        [ProtoMember(4)]
        public Guid? TicketId { get; set; }
        [ProtoMember(5)]
        public List<Guid> SubTicketIds { get; set; }

        /// <summary>
        /// 1.0: PrinterId, Prints
        /// 2.0: +HeaderInfo
        /// 3.0: +TicketId and SubTicketIds
        /// </summary>
        public override Version GetDtoVersion()
        {
            return new Version(3, 0);
        }

        // Writes the target ticket and sub-ticket IDs
        public PrintEvent ForTicket(Guid ticketId, IEnumerable<Guid> subTicketIds)
        {
            TicketId = ticketId;
            // A null sub-ticket sequence becomes an empty list, and ToList snapshots the sequence
            // so later changes to the caller's source don't alter the event.
            SubTicketIds = subTicketIds?.ToList() ?? new List<Guid>();
            // Returns the same instance so the call can be chained onto a constructor.
            return this;
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Runs lazily when the result is enumerated. For three prints at versions 1.0, 1.0 and
            // 2.0, it yields 1.0 and then 2.0.
            foreach (var version in Prints.Select((i) => i.GetDtoVersion()).Distinct())
            {
                yield return version;
            };
        }
    }
}
