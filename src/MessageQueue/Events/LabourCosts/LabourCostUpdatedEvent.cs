/*
 * Carries a labour cost as it was before and after a change. Its own version is 1.0, and its only
 * sub-version is the version of the after-update model.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.LabourCosts;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.LabourCosts
{
    [ProtoContract]
    public class LabourCostUpdatedEvent : BaseEvent
    {
        /// <summary>
        /// Newtonsoft.Json builds the event through this constructor, matching JSON property names
        /// to the parameters, because the setters are private.
        /// </summary>
        [JsonConstructor]
        public LabourCostUpdatedEvent(LabourCost labourCostBeforeUpdate, LabourCost labourCostAfterUpdate)
        {
            LabourCostBeforeUpdate = labourCostBeforeUpdate;
            LabourCostAfterUpdate = labourCostAfterUpdate;
        }

        public LabourCostUpdatedEvent() { }

        [ProtoMember(1)]
        public LabourCost LabourCostBeforeUpdate { get; private set; }

        [ProtoMember(2)]
        public LabourCost LabourCostAfterUpdate { get; private set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Only the after-update model is asked for its version; the before-update copy adds
            // none. The call runs only when the caller enumerates the sequence.
            yield return LabourCostAfterUpdate.GetDtoVersion();
        }
    }
}
