/*
 * Prefixes keys with the subclass's RootKey, while global keys pass through unchanged.
 */
namespace Weltetor.Wildcat.Shared.Databases.Redis;

public abstract class RedisControlEntity
{
    public abstract string RootKey { get; }

    protected virtual string GetPath(string key, bool isGlobal)
    {
        if (isGlobal)
        {
            return key;
        }

        return RootKey + key;
    }
}
