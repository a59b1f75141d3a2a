/*
 * A cached string entry, with ICacheObject state, whose value can be read, replaced or appended
 * to.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public interface ICacheString : ICacheObject
{
    string Value { get; set; }
    void Append(string text);
}
