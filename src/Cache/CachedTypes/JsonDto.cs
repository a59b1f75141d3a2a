/*
 * Wraps a JObject as a cacheable DTO. Reads ignore case, and a missing key gives a JSON null
 * token. GetDtoVersion parses a string "Version" property and falls back to 1.0 when it is missing
 * or invalid.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weltetor.Wildcat.Shared.Cache.CachedTypes;

public class JsonDto : ICacheableDto
{
    [JsonConstructor]
    public JsonDto(JObject data)
    {
        // A null argument becomes an empty object, so Data is never null.
        Data = data ?? new JObject();
    }

    public JsonDto() : this(new JObject())
    {
    }

    public JObject Data { get; }
    [JsonIgnore]
    public IEnumerable<string> Keys => Data.Properties().Select(i => i.Name);

    [JsonIgnore]
    public JToken this[string key]
    {
        get => Data.TryGetValue(key, StringComparison.OrdinalIgnoreCase, out var token) ? token : JValue.CreateNull();
        set
        {
            // Removal matches the key exactly, unlike the getter. Setting C# null only removes the
            // entry.
            if (Data.ContainsKey(key))
                Data.Remove(key);

            if (value != null)
                Data.Add(key, value);
        }
    }

    public Version GetDtoVersion()
    {
        if (Data.TryGetValue("Version", StringComparison.OrdinalIgnoreCase, out var token) && token.Type == JTokenType.String && Version.TryParse(token.ToString(), out var version))
            return version;
        return new Version(1, 0);
    }
}
