/*
 * Holds a postal address plus a Location as an immutable value object. It can be serialized
 * through protobuf-net by fixed tags, and through both Newtonsoft.Json and System.Text.Json via
 * the six-argument constructor. The shorter constructors feed into that one, and CopyOf and
 * GetEqualityComponents both cover all six properties.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class Address : ValueObject<Address>
{
    /// <summary>
    /// State and Country both become string.Empty with this overload.
    /// </summary>
    public Address(string street, string zipCode, string city, Location location)
        : this(street, zipCode, city, string.Empty, string.Empty, location)
    {
    }
    /// <summary>
    /// Only State defaults to string.Empty here.
    /// </summary>
    public Address(string street, string zipCode, string city, string country, Location location)
        : this(street, zipCode, city, string.Empty, country, location)
    {
    }
    /// <summary>
    /// Both JSON libraries bind through this constructor, so its parameter names must keep matching
    /// the property names.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public Address(string street, string zipCode, string city, string state, string country, Location location)
    {
        Street = street;
        ZipCode = zipCode;
        City = city;
        State = state;
        Country = country;
        Location = location;
    }
    private Address()
    {
    }
    /// <summary>
    /// Unknown and Anonymous build a new instance on every access and differ only in their
    /// Location.
    /// </summary>
    public static Address Unknown => new(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Location.Unknown);
    public static Address Anonymous => new(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Location.Anonymous);
    [ProtoMember(tag: 1)] public string Street { get; private set; }
    [ProtoMember(tag: 2)] public string ZipCode { get; private set; }
    [ProtoMember(tag: 3)] public string City { get; private set; }
    [ProtoMember(tag: 4)] public string State { get; private set; }
    [ProtoMember(tag: 5)] public string Country { get; private set; }

    [ProtoMember(tag: 6)]
    public Location Location { get; private set; }

    /// <summary>
    /// The strings are shared with the original, while Location is copied through its own CopyOf.
    /// </summary>
    public override Address CopyOf()
    {
        return new
            Address(Street, ZipCode, City, State, Country,
           Location.CopyOf());
    }
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Street;
        yield return ZipCode;
        yield return City;
        yield return State;
        yield return Country;
        yield return Location;
    }
}
