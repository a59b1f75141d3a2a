using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// An ISO 4217 currency code such as "SEK", kept in upper case.
/// </summary>
[ProtoContract]
public class CurrencyCode : ValueObject<CurrencyCode>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CurrencyCode(string code)
    {
        Code = code?.Trim().ToUpperInvariant() ?? string.Empty;
    }

    private CurrencyCode()
    {
    }

    public static CurrencyCode Unknown => new(string.Empty);
    public static CurrencyCode SEK => new("SEK");

    [ProtoMember(1)] public string Code { get; private set; }

    /// <summary>
    /// Cash is paid in whole Swedish and Norwegian kronor; other currencies round to their cents.
    /// </summary>
    public int GetCashRoundingDecimals() => Code is "SEK" or "NOK" ? 0 : 2;

    public override CurrencyCode CopyOf() => new(Code);

    public override string ToString() => Code;

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Code;
    }
}
