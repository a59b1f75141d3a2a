/*
 * Delivery details for a sale as a protobuf-net message; every member has a private setter, so
 * only the constructor or deserialization sets them.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class DeliveryModel
{
    public DeliveryModel(
        Address address,
        string phone,
        string recipient)
    {
        Address = address;
        Phone = phone;
        Recipient = recipient;
    }

    /// <summary>
    /// Gives protobuf-net a parameterless constructor for deserialization.
    /// </summary>
    private DeliveryModel() { }

    [ProtoMember(1)]
    public Address Address { get; private set; }

    [ProtoMember(2)]
    public string Phone { get; private set; }

    [ProtoMember(3)]
    public string Recipient { get; private set; }
}
