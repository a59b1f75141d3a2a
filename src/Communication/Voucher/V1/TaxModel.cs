/*
 * Protobuf message for one tax line: its id, type, rate, the sale amounts with and without tax,
 * the tax amount and an account number.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

using proto = Weltetor.Wildcat.Shared.Communication.Voucher.V1;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class TaxModel
    {
        /// <summary>
        /// Sets all seven fields; the private constructor below is for deserialisation only.
        /// </summary>
        public TaxModel(
            Guid taxId,
            TaxTypes type,
            decimal rate,
            Money taxSaleAmountInclTax,
            Money taxSaleAmountExclTax,
            Money taxAmount,
            string accountNumber)
        {
            TaxId = taxId;
            Type = type;
            Rate = rate;
            TaxSaleAmountInclTax = taxSaleAmountInclTax;
            TaxSaleAmountExclTax = taxSaleAmountExclTax;
            TaxAmount = taxAmount;
            AccountNumber = accountNumber;
        }

        private TaxModel() { }

        [ProtoMember(1)]
        public Guid TaxId { get; set; }

        [ProtoMember(2)]
        public TaxTypes Type { get; set; }

        [ProtoMember(3)]
        public decimal Rate { get; set; }

        [ProtoMember(4)]
        public Money TaxSaleAmountInclTax { get; set; }

        [ProtoMember(5)]
        public Money TaxSaleAmountExclTax { get; set; }

        [ProtoMember(6)]
        public Money TaxAmount { get; set; }

        [ProtoMember(7)]
        public string AccountNumber { get; set; }
    }
}
