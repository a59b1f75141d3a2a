/*
 * Reports that an outlet's license pool assignment changed, carrying both the new and the previous
 * pool id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets
{
    [ProtoContract]
    public class OutletLicensePoolUpdatedEvent : BaseEvent
    {
        public OutletLicensePoolUpdatedEvent() { }

        /// <summary>
        /// Either pool id may be null and is stored unchanged; nothing compares the two, so equal
        /// ids are accepted.
        /// </summary>
        public OutletLicensePoolUpdatedEvent(Guid outletId, Guid? newLicensePoolId, Guid? previousLicensePoolId)
        {
            OutletId = outletId;
            NewLicensePoolId = newLicensePoolId;
            PreviousLicensePoolId = previousLicensePoolId;
        }
        
        [ProtoMember(1)]
        public Guid OutletId { get; set; }
        
        [ProtoMember(2)]
        public Guid? NewLicensePoolId { get; set; }
        
        [ProtoMember(3)]
        public Guid? PreviousLicensePoolId { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // There is no nested model, so the sequence is empty.
            return Enumerable.Empty<Version>();
        }
    }
}
