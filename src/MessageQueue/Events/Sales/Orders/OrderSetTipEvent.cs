/*
 * Reports a changed tip on an order: the previous and new amounts, the payment method, and the
 * users and clients that closed and created the check. It also carries a company, a reference
 * number and an optional invoice order type. The version is 1.4, and nothing nested reports a
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Orders
{
    [ProtoContract]
    public class OrderSetTipEvent : BaseEvent
    {
        public OrderSetTipEvent() { }

        /// <summary>
        /// The twelve arguments map one to one, in order, onto tags 1 to 12; none of them is
        /// checked.
        /// </summary>
        public OrderSetTipEvent(Guid orderId, Guid outletId, 
            PaymentMethod paymentMethod, 
            Money previousTip, 
            Money newTip, 
            Guid? closedCheckTenantUserId,
            Guid? closedCheckClientId,
            Guid? companyId,
            long referenceNumber,
            InvoiceOrderTypes? invoiceOrderType,
            Guid? createdCheckTenantUserId,
            Guid? createdCheckClientId)
        {
            OrderId = orderId;
            OutletId = outletId;
            PaymentMethod = paymentMethod;
            PreviousTip = previousTip;
            NewTip = newTip;
            ClosedCheckTenantUserId = closedCheckTenantUserId;
            ClosedCheckClientId = closedCheckClientId;
            CompanyId = companyId;
            ReferenceNumber = referenceNumber;
            InvoiceOrderType = invoiceOrderType;
            CreatedCheckTenantUserId = createdCheckTenantUserId;
            CreatedCheckClientId = createdCheckClientId;
        }
        
        [ProtoMember(1)]
        public Guid OrderId { get; set; }
        
        [ProtoMember(2)]
        public Guid OutletId { get; set; }
        
        [ProtoMember(3)]
        public PaymentMethod PaymentMethod { get; set; }
        
        /// <summary>
        /// Both amounts are stored rather than a difference, so the old and the new tip stay
        /// visible separately.
        /// </summary>
        [ProtoMember(4)]
        public Money PreviousTip { get; set; }
        
        [ProtoMember(5)]
        public Money NewTip { get; set; }
        
        [ProtoMember(6)]
        public Guid? ClosedCheckTenantUserId { get; set; }
        
        [ProtoMember(7)]
        public Guid? ClosedCheckClientId { get; set; }
        
        [ProtoMember(8)]
        public Guid? CompanyId { get; set; }
        
        /// <summary>
        /// Not nullable, unlike the reference numbers in the checkout and check events; the
        /// parameterless constructor leaves it as 0.
        /// </summary>
        [ProtoMember(9)]
        public long ReferenceNumber { get; set; }
        
        /// <summary>
        /// Nullable enum, so an event can leave the invoice order type unset.
        /// </summary>
        [ProtoMember(10)]
        public InvoiceOrderTypes? InvoiceOrderType { get; set; }
        
        /// <summary>
        /// Tags 11 and 12 follow tag 10; the created-check pair mirrors the closed-check pair at
        /// tags 6 and 7.
        /// </summary>
        [ProtoMember(11)]
        public Guid? CreatedCheckTenantUserId { get; set; }
        
        [ProtoMember(12)]
        public Guid? CreatedCheckClientId { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 4);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // The Money and PaymentMethod values are not asked for versions, so the sequence is
            // empty.
            return Enumerable.Empty<Version>();
        }
    }
}
