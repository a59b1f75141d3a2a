/*
 * Protobuf-net contract holding six Money totals for a voucher basis. It covers the payment-method
 * amount, product-group and order-fee amounts each with and without tax, and the tax amount. All
 * properties have public setters.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0
{
    [ProtoContract]
    public class VoucherBasisSummationModel
    {
        public VoucherBasisSummationModel(
            Money paymentMethodAmount,
            Money productGroupAmountInclTax,
            Money productGroupAmountExclTax,
            Money orderFeeAmountInclTax,
            Money orderFeeAmountExclTax,
            Money taxAmount
        )
        {
            // Each amount is stored as given; none is derived from another here, so callers must
            // supply consistent incl/excl pairs themselves.
            PaymentMethodAmount = paymentMethodAmount;
            ProductGroupAmountInclTax = productGroupAmountInclTax;
            ProductGroupAmountExclTax = productGroupAmountExclTax;
            OrderFeeAmountInclTax = orderFeeAmountInclTax;
            OrderFeeAmountExclTax = orderFeeAmountExclTax;
            TaxAmount = taxAmount;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private VoucherBasisSummationModel() 
        {
        }

        /// <summary>
        /// Members are keyed on the wire by these numbers, so renumbering breaks compatibility with
        /// existing peers.
        /// </summary>
        [ProtoMember(1)]
        public Money PaymentMethodAmount { get; set; }

        [ProtoMember(2)]
        public Money ProductGroupAmountInclTax { get; set; }

        [ProtoMember(3)]
        public Money ProductGroupAmountExclTax { get; set; }

        [ProtoMember(4)]
        public Money OrderFeeAmountInclTax { get; set; }

        [ProtoMember(5)]
        public Money OrderFeeAmountExclTax { get; set; }

        /// <summary>
        /// TaxAmount is carried separately and is not recomputed from the incl/excl pairs.
        /// </summary>
        [ProtoMember(6)]
        public Money TaxAmount { get; set; }
    }
}
