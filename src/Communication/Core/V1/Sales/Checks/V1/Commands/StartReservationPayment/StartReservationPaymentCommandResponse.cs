/*
 * Returns the outcome of starting a reservation payment: the check id and the new payment id, the
 * payment status and the provider result as enums, and provider data as a string. protobuf-net
 * serializes it by the tags below.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.StartReservationPayment;

[ProtoContract]
public class StartReservationPaymentCommandResponse
{
    public StartReservationPaymentCommandResponse(
        Guid checkId,
        Guid paymentId,
        Enums.CheckPaymentStatuses status,
        Enums.PaymentProviderResults result,
        string paymentProviderData)
    {
        CheckId = checkId;
        PaymentId = paymentId;
        Status = status;
        Result = result;
        PaymentProviderData = paymentProviderData;
    }

    /// <summary>
    /// Lets protobuf-net build an empty instance and then set the private setters from the incoming
    /// message.
    /// </summary>
    private StartReservationPaymentCommandResponse()
    {
    }

    [ProtoMember(1)]
    public Guid CheckId { get; private set; }

    [ProtoMember(2)]
    public Guid PaymentId { get; private set; }

    [ProtoMember(3)]
    public Enums.CheckPaymentStatuses Status { get; private set; }

    [ProtoMember(4)]
    public Enums.PaymentProviderResults Result { get; private set; }

    [ProtoMember(5)]
    public string PaymentProviderData { get; private set; }
}
