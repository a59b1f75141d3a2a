/*
 * Result row of a payment-method summation: an amount, a published date and the voucher numbers
 * behind it. The values are fixed once constructed or deserialized. Nothing here checks that
 * Amount matches the listed vouchers.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Summation.PaymentMethod
{
    [ProtoContract]
    public class PaymentMethodSummationModel
    {
        public PaymentMethodSummationModel(
                List<int> voucherNumbers,
                DateTime publishedDate,
                decimal amount
        )
        {
            VoucherNumbers = voucherNumbers;
            PublishedDate = publishedDate;
            Amount = amount;
        }

        /// <summary>
        /// VoucherNumbers is not initialized here, so a row sent with no numbers reads back as
        /// null.
        /// </summary>
        private PaymentMethodSummationModel()
        {
        }

        [ProtoMember(1)]
        public List<int> VoucherNumbers { get; private set; }

        [ProtoMember(2)]
        public DateTime PublishedDate { get; private set; }

        [ProtoMember(3)]
        public decimal Amount { get; private set; }
    }
}
