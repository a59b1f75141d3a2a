/*
 * Query message asking for payment-method totals of one outlet between two dates, limited to a
 * single payment-method type. No check is made that From precedes To.
 */
using System;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Summation.PaymentMethod
{
    [ProtoContract]
    public class PaymentMethodSummationQuery
    {
        public PaymentMethodSummationQuery(
                Guid outletId,
                DateTime from,
                DateTime to,
                PaymentMethodTypes paymentMethodType
        )
        {
            OutletId = outletId;
            From = from;
            To = to;
            PaymentMethodType = paymentMethodType;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private PaymentMethodSummationQuery()
        {
        }

        [ProtoMember(1)]
        public Guid OutletId { get; private set; }

        [ProtoMember(2)]
        public DateTime From { get; private set; }

        [ProtoMember(3)]
        public DateTime To { get; private set; }

        /// <summary>
        /// The enum travels as its underlying integer, so renumbering PaymentMethodTypes members
        /// changes what peers read.
        /// </summary>
        [ProtoMember(4)]
        public PaymentMethodTypes PaymentMethodType { get; private set; }
    }
}
