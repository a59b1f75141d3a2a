/*
 * Protobuf message for one fee line, carrying its id, name, amounts with and without tax, account
 * number and count.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

using proto = Weltetor.Wildcat.Shared.Communication.Voucher.V1;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class FeeModel
    {
        public FeeModel(Guid feeId, string feeName, Money amountInclTax, Money amountExclTax, string accountNumber, decimal count)
        {
            FeeId = feeId;
            FeeName = feeName;
            AmountInclTax = amountInclTax;
            AmountExclTax = amountExclTax;
            AccountNumber = accountNumber;
            Count = count;
        }

        private FeeModel() { }

        [ProtoMember(1)]
        public Guid FeeId { get; set; }

        [ProtoMember(2)]
        public string FeeName { get; set; }

        [ProtoMember(3)]
        public Money AmountInclTax { get; set; }

        [ProtoMember(4)]
        public Money AmountExclTax { get; set; }

        [ProtoMember(5)]
        public string AccountNumber { get; set; }

        /// <summary>
        /// The count is a decimal, so it can hold a fractional quantity as well as a whole number.
        /// </summary>
        [ProtoMember(6)]
        public decimal Count { get; set; }
    }
}
