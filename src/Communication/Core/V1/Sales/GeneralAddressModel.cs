/*
 * Postal address as four plain strings, set once through the constructor or by protobuf-net, which
 * can reach the private setters and the private constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class GeneralAddressModel
{
    public GeneralAddressModel(
        string street,
        string street2,
        string zipCode,
        string city)
    {
        Street = street;
        Street2 = street2;
        ZipCode = zipCode;
        City = city;
    }

    private GeneralAddressModel() { }

    /// <summary>
    /// Tags 1 to 4 are the wire identity of these fields and must stay fixed once messages are
    /// exchanged.
    /// </summary>
    [ProtoMember(1)]
    public string Street { get; private set; }

    [ProtoMember(2)]
    public string Street2 { get; private set; }

    [ProtoMember(3)]
    public string ZipCode { get; private set; }

    [ProtoMember(4)]
    public string City { get; private set; }
}
