/*
 * Carries a list of printer IDs for updating the available printers. The constructor stores the
 * list as passed, with no copy or null check. It is at version 1.0 with no sub-versions.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.StarCloud
{
    [ProtoContract]
    public class UpdateAvailableStarCloudPrinterEvent : BaseEvent
    {
        public UpdateAvailableStarCloudPrinterEvent(List<Guid> printerIds)
        {
            PrinterIds = printerIds;
        }

        public UpdateAvailableStarCloudPrinterEvent()
        {
        }

        [ProtoMember(1)]
        public List<Guid> PrinterIds { get; set; }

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
