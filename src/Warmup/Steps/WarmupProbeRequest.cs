using MediatR;

namespace Weltetor.Wildcat.Shared.Warmup.Steps;

/// <summary>
/// Cheap probe request used by <see cref="MediatorPipelineWarmupStep"/> to prime
/// the MediatR pipeline (behavior chain + handler resolution).
/// </summary>
public sealed class WarmupProbeRequest : IRequest<WarmupProbeResponse>
{
}

/// <summary>
/// Empty marker response; only the round trip through the pipeline matters.
/// </summary>
public sealed class WarmupProbeResponse
{
}

/// <summary>
/// Does no work at all, so any time the probe costs comes from the pipeline and resolution, not
/// from the handler.
/// </summary>
public sealed class WarmupProbeRequestHandler : IRequestHandler<WarmupProbeRequest, WarmupProbeResponse>
{
    public Task<WarmupProbeResponse> Handle(WarmupProbeRequest request, CancellationToken cancellationToken)
    {
        // Completes synchronously; no allocation beyond the empty response.
        return Task.FromResult(new WarmupProbeResponse());
    }
}
