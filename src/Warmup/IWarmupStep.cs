/*
 * Named warmup unit that runs asynchronously with a service provider and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Warmup;

public interface IWarmupStep
{
    string Name { get; }

    Task RunAsync(IServiceProvider services, CancellationToken cancellationToken);
}
