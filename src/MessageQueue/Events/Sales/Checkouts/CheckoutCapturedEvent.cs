/*
 * Announces a captured checkout with an optional reference number; its only sub-version is the
 * checkout's version.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Checkouts
{
    [ProtoContract]
    public class CheckoutCapturedEvent : BaseEvent
    {
        public CheckoutCapturedEvent() { }

        public CheckoutCapturedEvent(Checkout checkout, long? referenceNumber)
        {
            Checkout = checkout;
            ReferenceNumber = referenceNumber;
        }

        [ProtoMember(1)]
        public Checkout Checkout { get; set; }
        
        /// <summary>
        /// Nullable, so a capture without a reference number is stored with null, unlike the tip
        /// event, where the number is a plain long.
        /// </summary>
        [ProtoMember(2)]
        public long? ReferenceNumber { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // The checkout is read when the sequence is enumerated, not when the event is
            // constructed.
            yield return Checkout.GetDtoVersion();
        }
    }
}
