/*
 * Wraps a culture-style language code string such as "sv-SE", with named instances for Swedish,
 * English and Norwegian. Create maps a country code to one of those instances or falls back to a
 * caller-supplied default. IsValidCode checks the stored string against SupportedLangugageCodes.
 */
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class LanguageCode : ValueObject<LanguageCode>
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public LanguageCode(string code)
    {
        // No check happens here, so any string can be stored, null included, and IsValidCode is
        // the check.
        Code = code;
    }

    private LanguageCode()
    {
    }

    /// <summary>
    /// Each of these properties returns a new instance per access.
    /// </summary>
    public static LanguageCode Swedish => new("sv-SE");
    public static LanguageCode English => new("en-US");
    public static LanguageCode Norwegian => new("nb-NO");

    [ProtoMember(1)]
    public string Code { get; private set; }

    public static LanguageCode Create(CountryCode countryCode, LanguageCode defaultLanguageCode)
    {
        // SE and SV both map to Swedish.
        if (countryCode == CountryCode.SE)
        {
            return Swedish;
        }

        if (countryCode == CountryCode.SV)
        {
            return Swedish;
        }

        if (countryCode == CountryCode.GB)
        {
            return English;
        }

        if (countryCode == CountryCode.NO)
        {
            return Norwegian;
        }

        // Any other country returns defaultLanguageCode as passed, null included.
        return defaultLanguageCode;
    }

    public override LanguageCode CopyOf()
    {
        return new LanguageCode(Code);
    }

    /// <summary>
    /// Returns the language code as a string.
    /// </summary>
    /// <returns>The language code.</returns>
    public override string ToString()
    {
        return Code;
    }

    /// <summary>
    /// Checks whether the value is a supported language code.
    /// </summary>
    /// <returns>True if the code is valid</returns>
    public bool IsValidCode()
    {
        // A null or whitespace code returns false before the lookup is made.
        if (!string.IsNullOrWhiteSpace(Code) && SupportedLangugageCodes.HasCode(Code))
        {
            return true;
        }

        return false;
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Code;
    }
}
