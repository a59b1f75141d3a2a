/*
 * Holds text in several languages as a dictionary from language code to value, with keys matched
 * case-insensitively and a "default" entry used as fallback. Callers add entries through
 * AddTranslation, read them through GetValueOrDefault, and move the whole map to and from JSON
 * text with ToJson and ToLocalizedString. AddTranslation and the Clear methods change the instance
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Attributes;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class LocalizedString : ValueObject<LocalizedString>
{
    public const string DefaultLanguageCode = "default";

    public LocalizedString()
    {
        Translations = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public LocalizedString(Dictionary<string, string> translations)
    {
        // Entries are copied into a new case-insensitive dictionary, so later changes to the
        // passed dictionary do not reach this one, and keys that differ only by case make the copy
        // throw.
        Translations = new Dictionary<string, string>(translations ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
    }

    [ProtoMember(1)]
    public Dictionary<string, string> Translations { get; private set; }

    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    [ProtoIgnore]
    public bool IsEmpty => Translations.Count == 0;

    /// <summary>
    /// Serializes the LocalizedString to a JSON string.
    /// </summary>
    /// <param name="localizedString">The LocalizedString to serialize.</param>
    /// <returns>JSON representation of the translations.</returns>
    public static string ToJson(LocalizedString localizedString)
    {
        if (localizedString == null || localizedString.IsEmpty)
        {
            // Null and empty instances both give "{}", which ToLocalizedString reads back as an
            // empty instance.
            return "{}";
        }

        return System.Text.Json.JsonSerializer.Serialize(localizedString.Translations);
    }

    /// <summary>
    /// Deserializes a JSON string back to a LocalizedString.
    /// </summary>
    /// <param name="jsonString">The JSON string to deserialize.</param>
    /// <returns>A LocalizedString instance with the deserialized translations.</returns>
    public static LocalizedString ToLocalizedString(string jsonString)
    {
        if (string.IsNullOrEmpty(jsonString))
        {
            // Only null and "" take this path, so other text, whitespace included, goes to the
            // deserializer, which throws on invalid JSON.
            return new LocalizedString();
        }

        var translations = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(jsonString);
        return new LocalizedString(translations);
    }

    public LocalizedString AddTranslation(string languageCode, string localizedValue)
    {
        // A blank value is ignored rather than stored, and any existing entry for that code is
        // left as it was.
        if (string.IsNullOrWhiteSpace(localizedValue))
        {
            return this;
        }

        // The "default" key is matched exactly here, so "Default" must pass the supported-code
        // check like any other code.
        if (languageCode != DefaultLanguageCode && !SupportedLangugageCodes.HasCode(languageCode))
        {
            throw new BadRequestException(
                LocalizedStringErrorCodes.InvalidLanguageCode,
                $"Language code '{languageCode}' is not supported."
            );
        }
        
        // Setting an existing key replaces its value but keeps the key's first spelling: adding
        // "EN-us" after "en-US" leaves the key as "en-US".
        Translations[languageCode] = localizedValue;
        return this;
    }

    public bool HasTranslation(string languageCode)
    {
        return !string.IsNullOrWhiteSpace(languageCode) && Translations.ContainsKey(languageCode);
    }

    public string GetValueOrDefault(string languageCode)
    {
        // Lookup order is the requested code, then "default", then null, so requesting "nb-NO"
        // from entries "sv-SE" and "default" returns the default text.
        if (!string.IsNullOrWhiteSpace(languageCode) && Translations.TryGetValue(languageCode, out var value))
        {
            return value;
        }
        
        if (Translations.TryGetValue(DefaultLanguageCode, out var defaultValue))
        {
            return defaultValue;
        }
        
        return null;
    }

    public void Clear()
    {
        Translations.Clear();
    }

    /// <summary>
    /// Clears all translations except the "default" language code.
    /// </summary>
    public void ClearExceptDefault()
    {
        // The lookup ignores case, so a key stored as "DEFAULT" is found and written back as
        // "default".
        if (Translations.TryGetValue(DefaultLanguageCode, out var defaultTranslation))
        {
            Clear();
            Translations[DefaultLanguageCode] = defaultTranslation;
        }
        else
        {
            Clear();
        }
    }

    public override LocalizedString CopyOf()
    {
        // The constructor copies the entries, so changing the copy leaves this instance untouched.
        return new LocalizedString(Translations);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        foreach (var translation in Translations.OrderBy(x => x.GetHashCode()))
            yield return translation;
    }
}

[ErrorCode]
public static class LocalizedStringErrorCodes
{
    /// <summary>
    /// Identifies the unsupported-language error that AddTranslation raises.
    /// </summary>
    public static readonly Guid InvalidLanguageCode = Guid.Parse("7ed7f9c4-75a4-468b-a97e-dc539662d550");
}
