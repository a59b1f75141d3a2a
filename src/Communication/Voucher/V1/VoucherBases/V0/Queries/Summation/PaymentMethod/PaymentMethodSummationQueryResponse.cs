/*
 * Response wrapping the summation rows returned by a payment-method summation query.
 */
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Summation.PaymentMethod
{
    [ProtoContract]
    public class PaymentMethodSummationQueryResponse
    {
        public PaymentMethodSummationQueryResponse(
                List<PaymentMethodSummationModel> paymentMethodSummations
        )
        {
            PaymentMethodSummations = paymentMethodSummations;
        }

        /// <summary>
        /// PaymentMethodSummations stays null when the response contains no rows, because this
        /// constructor does not create a list.
        /// </summary>
        private PaymentMethodSummationQueryResponse()
        {
        }

        [ProtoMember(1)]
        public List<PaymentMethodSummationModel> PaymentMethodSummations { get; private set; }
    }
}
