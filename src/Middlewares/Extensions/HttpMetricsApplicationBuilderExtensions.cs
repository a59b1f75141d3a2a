namespace Weltetor.Wildcat.Shared.Middlewares.Extensions;

using Weltetor.Wildcat.Shared.Middlewares.Helpers;
using Weltetor.Wildcat.Shared.Warmup;
using Microsoft.AspNetCore.Builder;
using Prometheus;
using Prometheus.HttpMetrics;

/// <summary>
/// <see cref="IApplicationBuilder"/> helpers for recording HTTP request metrics
/// while keeping long-lived connections (WebSocket) out of the
/// request-latency histogram.
/// </summary>
public static class HttpMetricsApplicationBuilderExtensions
{
    /// <summary>
    /// Instruments the request pipeline with request-duration metrics and excludes
    /// connection upgrades and warmup requests from recording.
    /// </summary>
    /// <param name="app">The application pipeline builder.</param>
    /// <param name="configure">Optional configuration applied on top of the shared
    /// defaults.</param>
    public static IApplicationBuilder UseHttpMetricsExcludingConnectionLifetime(
        this IApplicationBuilder app,
        Action<HttpMiddlewareExporterOptions> configure = null)
    {
        // Upgrades and warmup requests skip the metrics branch entirely, so the lifetime of a
        // WebSocket connection never lands in the duration histogram.
        return app.UseWhen(
            context => !LongRunningRequest.IsConnectionUpgrade(context) &&
                       !WarmupRequestMarker.IsWarmupRequest(context.Request),
            branch => branch.UseHttpMetrics(options =>
            {
                // Order matters: shared defaults first, then caller overrides, then the histogram
                // is filled only if the caller did not set one.
                HttpMetricsDefaults.Configure(options);
                configure?.Invoke(options);
                HttpMetricsDefaults.EnsureRequestDurationHistogram(options);
            }));
    }
}

/// <summary>
/// Centralized defaults for per-request HTTP duration metrics: disable in-progress
/// and request-count metrics and keep only request duration.
/// </summary>
public static class HttpMetricsDefaults
{
    public const string RequestDurationName = "http_request_duration_seconds";

    /// <summary>
    /// The label order must match the label names the prometheus-net HTTP middleware supplies for
    /// this histogram.
    /// </summary>
    private static readonly string[] _requestDurationLabels = ["code", "method", "controller", "action", "endpoint"];

    public static void Configure(HttpMiddlewareExporterOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        options.InProgress.Enabled = false;
        options.RequestCount.Enabled = false;
        options.RequestDuration.Enabled = true;
        options.CaptureMetricsUrl = false;
    }

    /// <summary>
    /// Makes sure <c>http_request_duration_seconds</c> uses the shared duration
    /// buckets and is registered on the configured registry.
    /// </summary>
    public static void EnsureRequestDurationHistogram(HttpMiddlewareExporterOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        var requestDuration = options.RequestDuration;
        // A histogram provided by the caller is kept as-is and does not get the shared buckets.
        if (requestDuration.Histogram is not null)
        {
            return;
        }

        var metricFactory = requestDuration.MetricFactory ??
                            Prometheus.Metrics.WithCustomRegistry(requestDuration.Registry ?? Prometheus.Metrics.DefaultRegistry);

        requestDuration.Histogram = metricFactory.CreateHistogram(
            RequestDurationName,
            "The duration of HTTP requests processed by an ASP.NET Core application.",
            new HistogramConfiguration
            {
                Buckets = Weltetor.Wildcat.Shared.Metrics.PrometheusExportDefaults.DurationBucketsSeconds.ToArray(),
                LabelNames = _requestDurationLabels
            });
    }
}
