namespace Weltetor.Wildcat.Shared.Cache.Services.ResponseCache;

/// <summary>
/// Marks a response that the request cache may store and hand back for an equal request.
/// </summary>
public interface ICacheableResponse
{
}
