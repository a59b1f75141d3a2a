/*
 * A postal address of four plain strings, including Country. It has an Unknown instance whose
 * fields are all empty.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// A postal address without a location.
/// </summary>
[ProtoContract]
public class GeneralAddress : ValueObject<GeneralAddress>
{
    /// <summary>
    /// No field is checked or trimmed, so nulls or padded strings are stored as given.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GeneralAddress(string street, string zipCode, string city, string country)
    {
        Street = street;
        ZipCode = zipCode;
        City = city;
        Country = country;
    }

    private GeneralAddress()
    {
    }

    /// <summary>
    /// All four fields are empty strings, not null, and each access builds a new instance. Two
    /// Unknown values still give equal components.
    /// </summary>
    public static GeneralAddress Unknown => new(string.Empty, string.Empty, string.Empty, string.Empty);

    [ProtoMember(1)] public string Street { get; private set; }
    [ProtoMember(2)] public string ZipCode { get; private set; }
    [ProtoMember(3)] public string City { get; private set; }
    [ProtoMember(4)] public string Country { get; private set; }

    /// <summary>
    /// Strings need no deep copy, so the new instance takes the same four values.
    /// </summary>
    public override GeneralAddress CopyOf() => new(Street, ZipCode, City, Country);

    /// <summary>
    /// The order matches the constructor parameters, and every field counts, so the same street in
    /// another city gives different components.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Street;
        yield return ZipCode;
        yield return City;
        yield return Country;
    }
}
