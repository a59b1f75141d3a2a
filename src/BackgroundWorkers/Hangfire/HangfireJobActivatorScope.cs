using Hangfire;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;

public class HangfireJobActivatorScope : JobActivatorScope
{
    private readonly IServiceScope _serviceScope;

    public HangfireJobActivatorScope(IServiceScope serviceScope)
    {
        _serviceScope = serviceScope;
    }

    /// <summary>
    /// Everything is resolved from the job's service scope, which disposes the scoped and transient
    /// disposables it created and leaves the singletons to the root container.
    /// </summary>
    public override object Resolve(Type type) =>
        _serviceScope.ServiceProvider.GetService(type)
        ?? throw new InvalidOperationException($"Could not resolve type '{type.FullName}' from the service provider.");

    public override void DisposeScope()
    {
        _serviceScope.Dispose();
    }
}
