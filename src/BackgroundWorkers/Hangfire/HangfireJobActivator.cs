/*
 * Connects the dependency injection container to Hangfire so that each job runs in its own service
 * scope. Before the job is returned, the scope is seeded with a correlation context and, when a
 * job argument carries one, a client context. BeginScope creates the scope and resolves both
 * context factories from it, so their Create calls act on that job's scope and not on the root
 * container.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;
using Weltetor.Wildcat.Shared.Models.ClientContexts;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.ClientContexts;
using CorrelationId.Abstractions;
using Hangfire;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;

public class HangfireJobActivator : JobActivator
{
    private readonly IServiceProvider _serviceProvider;
    
    public HangfireJobActivator(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Resolves from the root provider and throws for an unregistered type instead of handing
    /// Hangfire a null.
    /// </summary>
    public override object ActivateJob(Type type) =>
        _serviceProvider.GetService(type)
        ?? throw new InvalidOperationException($"Could not resolve type '{type.FullName}' from the service provider.");
    
    public override JobActivatorScope BeginScope(JobActivatorContext context)
    {
        var scope = new HangfireJobActivatorScope(_serviceProvider.CreateScope());

        // The correlation id provider comes from the root provider, while the correlation context
        // factory comes from the new scope.
        if (_serviceProvider.GetService<IXCorrelationIdProvider>() is not { } xCorrelationIdProvider)
            throw new ArgumentNullException(nameof(xCorrelationIdProvider));
        
        if (scope.Resolve(typeof(ICorrelationContextFactory)) is not ICorrelationContextFactory
            correlationContextFactory)
            throw new ArgumentNullException(nameof(correlationContextFactory));
        
        // The job's first argument wins when it is a Guid, then the provider's current id, and
        // then a fresh Guid; for example, a job whose first argument is a string gets the
        // provider's id.
        var correlationId = context.GetCorrelationId()?.ToString() 
                            ?? xCorrelationIdProvider.CorrelationId?.ToString() 
                            ?? Guid.NewGuid().ToString();
        
        correlationContextFactory.Create(correlationId, "X-Correlation-ID");
        
        var args = context.BackgroundJob.Job.Args;
        
        // Only the first argument that implements IClientContext is used, and a job without one
        // gets its scope back with no client context created.
        if (args.FirstOrDefault(a => a is IClientContext) is not IClientContext clientContent) return scope;
        
        if (scope.Resolve(typeof(IClientContextFactory)) is not IClientContextFactory clientContextFactory)
            throw new ArgumentNullException(nameof(clientContextFactory));
        
        clientContextFactory.Create(clientContent);

        return scope;
    }
}
