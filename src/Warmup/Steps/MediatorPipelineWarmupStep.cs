using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Warmup.Steps;

/// <summary>
/// Primes the MediatR pipeline - behavior chain plus handler resolution - with a
/// cheap probe request. Exceptions propagate to the pipeline, which counts the
/// step as failed. Does nothing when the application has no MediatR handlers.
/// </summary>
public sealed class MediatorPipelineWarmupStep : IWarmupStep
{
    /// <summary>
    /// Step names appear in the recorded results, so renaming one changes what reports show.
    /// </summary>
    public const string StepName = "MediatorPipeline";

    public string Name => StepName;

    public async Task RunAsync(IServiceProvider services, CancellationToken cancellationToken)
    {
        if (services is null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        // GetService rather than GetRequiredService, so an application without MediatR skips this
        // step instead of failing it.
        var mediator = services.GetService<IMediator>();
        if (mediator is null)
        {
            // MediatR not registered - nothing to prime, and not a failure.
            return;
        }

        // The probe goes through every registered pipeline behavior, so it also triggers their
        // construction and first-call costs.
        await mediator
            .Send(new WarmupProbeRequest(), cancellationToken)
            .ConfigureAwait(false);
    }
}
