/*
 * Reports the result of completing a reservation payment: the check and payment ids, the check
 * payment status, the provider result, and provider data kept as a plain string. The two using
 * aliases tie the status and result type names to the shared enums.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using CheckPaymentStatuses = Weltetor.Wildcat.Shared.Enums.CheckPaymentStatuses;
using PaymentProviderResults = Weltetor.Wildcat.Shared.Enums.PaymentProviderResults;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CompleteReservationPayment;

[ProtoContract]
public class CompleteReservationPaymentCommandResponse
{
    // Constructor para inicializar
    public CompleteReservationPaymentCommandResponse(
        Guid checkId,
        Guid paymentId,
        CheckPaymentStatuses status,
        PaymentProviderResults result,
        string paymentProviderData)
    {
        CheckId = checkId;
        PaymentId = paymentId;
        Status = status;
        Result = result;
        PaymentProviderData = paymentProviderData;
    }

    // Constructor vacío (necesario para Protobuf-net)
    private CompleteReservationPaymentCommandResponse() { }

    [ProtoMember(1)]
    public Guid CheckId { get; private set; }

    [ProtoMember(2)]
    public Guid PaymentId { get; private set; }

    /// <summary>
    /// Status and Result are separate enums, so a reply carries one value of each, and both travel
    /// as numeric values.
    /// </summary>
    [ProtoMember(3)]
    public CheckPaymentStatuses Status { get; private set; }

    [ProtoMember(4)]
    public PaymentProviderResults Result { get; private set; }

    [ProtoMember(5)]
    public string PaymentProviderData { get; private set; }
}
