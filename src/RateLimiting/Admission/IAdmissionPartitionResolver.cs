using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>
/// Maps a request to the caller tier that owns its rate-limit partition. One
/// implementation per product, because each product's trust boundary differs and a
/// shared guess at that boundary is how routes end up reading public IPs.
/// </summary>
public interface IAdmissionPartitionResolver
{
    /// <summary>
    /// Called per request; the returned caller decides which partition is counted.
    /// </summary>
    AdmissionCaller Resolve(HttpContext context);
}
