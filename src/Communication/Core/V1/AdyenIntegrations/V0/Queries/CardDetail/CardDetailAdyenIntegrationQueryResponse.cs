/*
 * Protobuf reply to the card-detail query, holding a card token and a TerminalPaymentErrorModel.
 * The error model groups a check-payment error type, a card-payment error type, and a refusal type
 * and reason as free text.
 */
using ProtoBuf;
using System;
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations.V0.Queries.CardDetail
{
    [ProtoContract]
    public class CardDetailAdyenIntegrationQueryResponse
    {
        /// <summary>
        /// Both values are stored without checks, so either can be null.
        /// </summary>
        public CardDetailAdyenIntegrationQueryResponse(string cardToken,TerminalPaymentErrorModel error)
        {
            CardToken = cardToken;
            Error = error;
        }
        private CardDetailAdyenIntegrationQueryResponse() { }

        [ProtoMember(1)]
        public string CardToken { get; set; }

        [ProtoMember(2)]
        public TerminalPaymentErrorModel Error { get; set; }
        
    }
    /// <summary>
    /// Error details returned with a card-token reply.
    /// </summary>
    [ProtoContract]
    public class TerminalPaymentErrorModel
    {
        /// <summary>
        /// The arguments follow the ProtoMember numbers 1 to 4, even though the assignments below
        /// run in another order.
        /// </summary>
        public TerminalPaymentErrorModel(CheckPaymentErrorTypes type, CardPaymentErrorTypes errorType, string refusalType, string refusalReason)
        {
            ErrorType = errorType;
            RefusalType = refusalType;
            RefusalReason = refusalReason;
            Type = type;
        }
        private TerminalPaymentErrorModel() { }

        /// <summary>
        /// The setters are private, so outside code can only read these values; protobuf-net sets
        /// them when it deserializes.
        /// </summary>
        [ProtoMember(1)]
        public CheckPaymentErrorTypes Type { get; private set; }

        [ProtoMember(2)]
        public CardPaymentErrorTypes ErrorType { get; private set; }

        [ProtoMember(3)]
        public string RefusalType { get; private set; }

        [ProtoMember(4)]
        public string RefusalReason { get; private set; }
    }
}
