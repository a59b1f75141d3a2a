/*
 * Protobuf message for one discount as used: its optional id, its name, its type and value, how
 * many times it was used, and the amounts with and without tax.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

using proto = Weltetor.Wildcat.Shared.Communication.Voucher.V1;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class DiscountModel
    {
        /// <summary>
        /// Chains to the private constructor, which has an empty body, and then sets all six
        /// fields.
        /// </summary>
        public DiscountModel(Guid? discountId, string name, proto.DiscountValueModel discountValue, int timesUsed, Money amountInclTax, Money amountExclTax) : this()
        {
            DiscountId = discountId;
            Name = name;
            DiscountValue = discountValue;
            TimesUsed = timesUsed;
            AmountInclTax = amountInclTax;
            AmountExclTax = amountExclTax;
        }

        private DiscountModel() { }

        /// <summary>
        /// Nullable, so a discount can be carried without an id.
        /// </summary>
        [ProtoMember(1)]
        public Guid? DiscountId { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public proto.DiscountValueModel DiscountValue { get; set; }

        [ProtoMember(4)]
        public int TimesUsed { get; set; }

        [ProtoMember(5)]
        public Money AmountInclTax { get; set; }

        [ProtoMember(6)]
        public Money AmountExclTax { get; set; }
    }
}
