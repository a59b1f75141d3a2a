/*
 * Announces payment of a check, carrying the payment id, the time, an optional reference number
 * and the client, at version 1.2. The check's own version is its only sub-version.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Checks
{
    [ProtoContract]
    public class CheckPaidEvent : BaseEvent
    {
        public CheckPaidEvent() { }

        /// <summary>
        /// Arguments are stored unchanged; nothing checks for empty ids or a null check.
        /// </summary>
        public CheckPaidEvent(Guid paymentId, 
        	Check check, 
        	DateTime paidAt,
            long? referenceNumber,
            Guid clientId)
        {
            PaymentId = paymentId;
            Check = check;
            PaidAt = paidAt;
            ReferenceNumber = referenceNumber;
            ClientId = clientId;
        }

        [ProtoMember(1)]
        public Guid PaymentId { get; set; }

        [ProtoMember(2)]
        public Check Check { get; set; }
        
        [ProtoMember(3)]
        public DateTime PaidAt { get; set; }
        
        [ProtoMember(4)]
        public long? ReferenceNumber { get; set; }
        
        /// <summary>
        /// Unlike the nullable client ids in other events, this one is required; the parameterless
        /// constructor leaves it as Guid.Empty.
        /// </summary>
        [ProtoMember(5)]
        public Guid ClientId { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 2);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Check is read at enumeration time, so it must be set before the versions are
            // requested.
            yield return Check.GetDtoVersion();
        }
    }
}
