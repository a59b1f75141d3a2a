/*
 * Supplies the request's HTTP context model asynchronously, and also acts as an IUserIdProvider.
 */
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Weltetor.Wildcat.Shared.Services.Permissions;

namespace Weltetor.Wildcat.Shared.Services.HttpContexts;

public interface IHttpContextService : IUserIdProvider
{
    Task<Models.HttpContexts.HttpContext> GetHttpContextAsync(CancellationToken cancellationToken);
}
