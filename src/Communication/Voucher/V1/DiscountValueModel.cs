/*
 * Protobuf form of the DiscountValue value object, where both the discount type and the value are
 * nullable.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class DiscountValueModel
    {
        /// <summary>
        /// Copies the Type and Value of the value object field by field.
        /// </summary>
        public DiscountValueModel(DiscountValue discountValue)
        {
            Type = discountValue.Type;
            Value = discountValue.Value;
        }

        private DiscountValueModel() { }

        [ProtoMember(1)]
        public DiscountTypes? Type { get; set; }

        [ProtoMember(2)]
        public decimal? Value { get; set; }
    }
}
