/*
 * Converts values to the strings stored in Redis. Null becomes empty, strings pass through, and
 * dates use the round-trip format. DTOs and sequences of DTOs become JSON with the shared
 * Newtonsoft settings, and anything else falls back to ToString.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

public abstract class RedisCollection
{
    protected string ToRedisString(object obj)
    {
        if (obj == null)
        {
            return string.Empty;
        }

        if (obj is string)
        {
            return obj as string ?? string.Empty;
        }

        if (obj is DateTime)
        {
            // The "o" format keeps the DateTime Kind and full tick precision, so the text parses
            // back to the same value.
            return ((DateTime)obj).ToString("o");
        }

        if (obj is IDto)
        {
            return JsonConvert.SerializeObject(obj, 
                RedisJsonSerializerSettings.Newtonsoft);
        }

        // Only matches when the runtime type implements IEnumerable<> of a DTO type;
        // other collections fall through to ToString.
        if (Array.Exists(obj.GetType().GetInterfaces(), i => i.IsGenericType &&
            i.GetGenericTypeDefinition() == typeof(IEnumerable<>) &&
            i.GetGenericArguments()[0].IsAssignableTo(typeof(IDto))))
        {
           return JsonConvert.SerializeObject(obj, 
               RedisJsonSerializerSettings.Newtonsoft);
        }

        return obj.ToString() ?? string.Empty;
    }
}
