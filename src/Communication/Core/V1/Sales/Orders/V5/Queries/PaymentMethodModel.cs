/*
 * Describes a payment method as a protobuf message by a string Id, a PaymentMethodTypes value and
 * a display name; protobuf-net rebuilds it through the private constructor and private setters.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class PaymentMethodModel
{
    public PaymentMethodModel(string id,
        PaymentMethodTypes type,
        string displayName)
    {
        Id = id;
        Type = type;
        DisplayName = displayName;
    }

    private PaymentMethodModel()
    {
    }

    [ProtoMember(1)]
    public string Id { get; private set; }

    [ProtoMember(2)]
    public PaymentMethodTypes Type { get; private set; }

    [ProtoMember(3)]
    public string DisplayName { get; private set; }
}
