/*
 * Returns the shared HttpContext model asynchronously with cancellation. Through IUserIdProvider,
 * the same service also acts as a user id source.
 */
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Weltetor.Wildcat.Shared.Services.Permissions;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Authentication.HttpContexts;

public interface IHttpContextService : IUserIdProvider
{
    Task<HttpContext> GetHttpContextAsync(CancellationToken cancellationToken);
}
