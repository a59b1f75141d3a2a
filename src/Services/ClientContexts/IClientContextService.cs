/*
 * Supplies the client context asynchronously; unlike the generic service, its result is
 * non-nullable.
 */
using Weltetor.Wildcat.Shared.Models.ClientContexts;

namespace Weltetor.Wildcat.Shared.Services.ClientContexts;

public interface IClientContextService
{
    Task<IClientContext> GetClientContextAsync(CancellationToken cancellationToken);
}
