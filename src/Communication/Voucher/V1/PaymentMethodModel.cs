/*
 * Protobuf message for a single payment by one method, carrying the method id, its type, the
 * amount, an optional account number and display name, and the amount in the outlet's currency.
 * The public constructor sets all six fields.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{    
    [ProtoContract]
    public class PaymentMethodModel
    {
        public PaymentMethodModel(
            string paymentMethodId,
            PaymentMethodTypes paymentMethodType,
            Money amount,
            string accountNumber,
            string paymentMethodDisplayName,
            Money outletCurrencyAmount)
        {
            PaymentMethodId = paymentMethodId;
            PaymentMethodType = paymentMethodType;
            Amount = amount;
            AccountNumber = accountNumber;
            PaymentMethodDisplayName = paymentMethodDisplayName;
            OutletCurrencyAmount = outletCurrencyAmount;
        }

        private PaymentMethodModel() { }

        [ProtoMember(1)]
        public string PaymentMethodId { get; set; }

        [ProtoMember(2)]
        public PaymentMethodTypes PaymentMethodType { get; set; }

        [ProtoMember(3)]
        public Money Amount { get; set; }

        /// <summary>
        /// The account number and the display name are nullable-annotated, unlike PaymentMethodId,
        /// so a payment may arrive without either of them.
        /// </summary>
        [ProtoMember(4)]
        public string? AccountNumber { get; set; }

        [ProtoMember(5)]
        public string? PaymentMethodDisplayName { get; set; }

        /// <summary>
        /// Carried as a separate Money next to Amount, so the two values can differ.
        /// </summary>
        [ProtoMember(6)]
        public Money OutletCurrencyAmount { get; set; }        
    }
}
