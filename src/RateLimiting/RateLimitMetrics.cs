/*
 * Registers four Prometheus counters on the given registry and increments them with the configured
 * namespace as the service label. Admission decisions are labelled by policy, outcome and backend;
 * the other three counters count Redis failures, rejection-log overflows and failed override reads
 * per service.
 */
using Prometheus;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.RateLimiting;

/// <summary>Records bounded Prometheus observations for rate-limit admission outcomes.</summary>
public sealed class RateLimitMetrics
{
    private readonly Counter _requests;
    private readonly Counter _failures;
    private readonly Counter _logOverflows;
    private readonly Counter _overrideReadFailures;
    private readonly string _namespace;

    /// <summary>
    /// The namespace is read once here, so later option changes do not relabel the counters.
    /// </summary>
    public RateLimitMetrics(CollectorRegistry registry, IOptions<DistributedRateLimitOptions> options)
    {
        _namespace = options.Value.Namespace;
        // Counters go to the supplied registry; the registration passes DefaultRegistry. Creating
        // the same counter name twice on one registry returns the existing counter when the labels
        // match.
        var factory = Prometheus.Metrics.WithCustomRegistry(registry);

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

        _logOverflows = factory.CreateCounter(
            "wildcat_rate_limit_log_overflows_total",
            "Rejections neither stored nor logged because the rejection log's partition map was full.",
            new CounterConfiguration
            {
                LabelNames = ["service"]
            });

        _overrideReadFailures = factory.CreateCounter(
            "wildcat_rate_limit_override_read_failures_total",
            "Failed reads of the rate limit overrides; the last known overrides stay in force.",
            new CounterConfiguration
            {
                LabelNames = ["service"]
            });
    }

    /// <summary>
    /// The limiter passes policy names and fixed outcome and backend strings, which keeps the label
    /// set small.
    /// </summary>
    public void Record(string policyName, string outcome, string backend) =>
        _requests.WithLabels(_namespace, policyName, outcome, backend).Inc();

    public void RedisFailed() => _failures.WithLabels(_namespace).Inc();

    public void LogOverflowed() => _logOverflows.WithLabels(_namespace).Inc();

    public void OverrideReadFailed() => _overrideReadFailures.WithLabels(_namespace).Inc();
}
