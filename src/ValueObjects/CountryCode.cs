/*
 * A country code normalised at construction, with shorthand instances for a few codes.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// A two-letter country code such as "SE", kept in upper case.
/// </summary>
[ProtoContract]
public class CountryCode : ValueObject<CountryCode>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CountryCode(string code)
    {
        // Input is trimmed and upper-cased, so " se " is stored as "SE". Null becomes an empty
        // code instead of throwing.
        Code = code?.Trim().ToUpperInvariant() ?? string.Empty;
    }

    private CountryCode()
    {
    }

    /// <summary>
    /// Each access builds a new instance, so these must be compared by Code, not by reference.
    /// </summary>
    public static CountryCode SE => new("SE");
    public static CountryCode SV => new("SV");
    public static CountryCode GB => new("GB");
    public static CountryCode NO => new("NO");

    [ProtoMember(1)] public string Code { get; private set; }

    /// <summary>
    /// The copy passes through the constructor again, which leaves an already normalised code
    /// unchanged.
    /// </summary>
    public override CountryCode CopyOf() => new(Code);

    public override string ToString() => Code;

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Code;
    }
}
