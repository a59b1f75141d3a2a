/*
 * Protobuf message for one product-group line, carrying the group id and name, the amounts with
 * and without tax, an account number and a count.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

using proto = Weltetor.Wildcat.Shared.Communication.Voucher.V1;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class ProductGroupModel
    {
        public ProductGroupModel(Guid productGroupId, string productGroupName, Money amountInclTax, Money amountExclTax, string accountNumber, decimal count)
        {
            ProductGroupId = productGroupId;
            ProductGroupName = productGroupName;
            AmountInclTax = amountInclTax;
            AmountExclTax = amountExclTax;
            AccountNumber = accountNumber;
            Count = count;
        }

        private ProductGroupModel() { }

        [ProtoMember(1)]
        public Guid ProductGroupId { get; set; }

        [ProtoMember(2)]
        public string ProductGroupName { get; set; }

        [ProtoMember(3)]
        public Money AmountInclTax { get; set; }

        [ProtoMember(4)]
        public Money AmountExclTax { get; set; }

        /// <summary>
        /// Nullable-annotated here, although the constructor parameter is a non-nullable string.
        /// </summary>
        [ProtoMember(5)]
        public string? AccountNumber { get; set; }

        /// <summary>
        /// The count is a decimal, so fractional quantities fit.
        /// </summary>
        [ProtoMember(6)]
        public decimal Count { get; set; }
    }
}
