/*
 * A cache-database key holding a set of strings, readable item by item through IAsyncEnumerable.
 * Single-value overloads return a bool; batch overloads return an int or, for ContainsAsync, a
 * list of strings.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public interface ICacheSet: ICacheObject, IAsyncEnumerable<string>
{
    Task<bool> AddAsync(string value);
    Task<int> AddAsync(IEnumerable<string> values);

    Task<bool> RemoveAsync(string value);
    Task<int> RemoveAsync(IEnumerable<string> values);

    Task<bool> ContainsAsync(string value);
    Task<List<string>> ContainsAsync(IEnumerable<string> values);

    Task<bool> ContainsAllAsync(IEnumerable<string> values);
    Task<bool> ContainsAnyAsync(IEnumerable<string> values);

    Task<string> GetAnyAsync();
    Task<List<string>> GetAllAsync();
}
