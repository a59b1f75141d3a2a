using Hangfire;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;

public class HangfireJobActivatorScope : JobActivatorScope
{
    private readonly IServiceScope _serviceScope;
    private readonly List<IDisposable> _disposables = new();

    public HangfireJobActivatorScope(IServiceScope serviceScope)
    {
        _serviceScope = serviceScope;
    }

    /// <summary>
    /// Resolved disposables are tracked so they are disposed with the job even if the container
    /// does not own them.
    /// </summary>
    public override object Resolve(Type type)
    {
        var result = _serviceScope.ServiceProvider.GetService(type)
                     ?? throw new InvalidOperationException($"Could not resolve type '{type.FullName}' from the service provider.");

        if (result is IDisposable disposable)
            _disposables.Add(disposable);

        return result;
    }

    public override void DisposeScope()
    {
        // Tracked objects are disposed before the container scope, which may dispose the same
        // instances again, so they must tolerate a repeated Dispose.
        foreach (var disposable in _disposables)
        {
            disposable.Dispose();
        }

        _serviceScope.Dispose();
    }
}
