using Prometheus;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.RateLimiting;

/// <summary>Records bounded Prometheus observations for rate-limit admission outcomes.</summary>
public sealed class RateLimitMetrics
{
    private readonly Counter _requests;
    private readonly Counter _failures;
    private readonly string _namespace;

    public RateLimitMetrics(CollectorRegistry registry, IOptions<DistributedRateLimitOptions> options)
    {
        _namespace = options.Value.Namespace;
        var factory = Metrics.WithCustomRegistry(registry);

        _requests = factory.CreateCounter(
            "wildcat_rate_limit_requests_total",
            "Request admission decisions; observe means no candidate limits are configured.",
            new CounterConfiguration
            {
                LabelNames = ["service", "policy", "outcome", "backend"]
            });

        _failures = factory.CreateCounter(
            "wildcat_rate_limit_redis_failures_total",
            "Redis admission failures opening the local circuit.",
            new CounterConfiguration
            {
                LabelNames = ["service"]
            });
    }

    /// <summary>
    /// Every counter carries the namespace as its service label.
    /// </summary>
    public void Record(string policyName, string outcome, string backend) =>
        _requests.WithLabels(_namespace, policyName, outcome, backend).Inc();

    public void RedisFailed() => _failures.WithLabels(_namespace).Inc();
}
