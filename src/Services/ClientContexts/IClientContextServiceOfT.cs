/*
 * Generic variant returning a nullable client context typed as TClientContext, which must
 * implement IClientContext.
 */
using Weltetor.Wildcat.Shared.Models.ClientContexts;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.ClientContexts;

public interface IClientContextService<TClientContext>
    where TClientContext : IClientContext
{
    public Task<TClientContext?> GetClientContextAsync(CancellationToken cancellationToken);
}
