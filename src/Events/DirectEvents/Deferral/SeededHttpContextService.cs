using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Weltetor.Wildcat.Shared.Services.Permissions;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
///     A <see cref="IHttpContextService" /> which reports a seeded <see cref="HttpContext" />.
/// </summary>
/// <remarks>
///     Used by the deferred direct event dispatch worker to recreate the user/auth-profile ambient context from the
///     originating request inside the independent background dispatch scope, where no actual request exists.
/// </remarks>
public class SeededHttpContextService : IHttpContextService, IUserIdProvider
{
    /// <summary>
    /// Returns the same context on every call, whatever the cancellation token.
    /// </summary>
    private readonly HttpContext _httpContext;

    public SeededHttpContextService(HttpContext httpContext)
    {
        _httpContext = httpContext;
    }

    public Task<HttpContext> GetHttpContextAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(_httpContext);
    }

    public Task<UserProviderResult> GetProviderUserIdAsync(CancellationToken cancellationToken)
    {
        // Null-safe: a missing token gives a null provider user id, and a missing context gives
        // HttpContextTypes.None.
        return Task.FromResult(new UserProviderResult(_httpContext?.DecodedToken?.ProviderUserId, _httpContext?.Type ?? HttpContextTypes.None));
    }
}
