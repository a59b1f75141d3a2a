/*
 * Creates client contexts, either asynchronously with a result that may be null, or synchronously
 * from an existing context.
 */
using Weltetor.Wildcat.Shared.Models.ClientContexts;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.ClientContexts;

public interface IClientContextFactory
{
    public Task<IClientContext?> CreateAsync(CancellationToken cancellationToken);

    public IClientContext Create(IClientContext clientContext);
}
