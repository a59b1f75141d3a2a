/*
 * Builds request sampling options. Each value comes from the Telemetry:Sampling:Request section
 * first, then from the RequestMonitoring section, then from the class defaults.
 */
using Microsoft.Extensions.Configuration;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Resolves request-trace sampling thresholds with new Telemetry keys first, then
/// RequestMonitoring legacy keys.
/// </summary>
public static class RequestSamplingConfig
{
    public const string SectionName = "Telemetry:Sampling:Request";
    public const string LegacySectionName = "RequestMonitoring";

    public static RequestSamplingOptions Resolve(IConfiguration configuration)
    {
        var defaults = new RequestSamplingOptions();
        // Without any configuration the defaults apply: a sample rate of 1.0 and a 3000 ms slow
        // threshold.
        if (configuration == null)
        {
            return defaults;
        }

        var newSection = configuration.GetSection(SectionName);
        var legacySection = configuration.GetSection(LegacySectionName);

        // Each key is resolved on its own, so the two sections can mix. For example, if only the
        // new section sets SuccessSampleRate to 0.1 and only the legacy section sets the threshold
        // to 5000, the result is 0.1 and 5000.
        return new RequestSamplingOptions
        {
            SuccessSampleRate = newSection.GetValue<double?>("SuccessSampleRate")
                ?? legacySection.GetValue("SuccessSampleRate", defaults.SuccessSampleRate),
            SlowRequestThresholdMilliseconds = newSection.GetValue<long?>("SlowRequestThresholdMilliseconds")
                ?? legacySection.GetValue("SlowRequestThresholdMilliseconds", defaults.SlowRequestThresholdMilliseconds)
        };
    }
}

/// <summary>
/// Request-trace sampling thresholds resolved by <see cref="RequestSamplingConfig.Resolve"/>.
/// </summary>
public class RequestSamplingOptions
{
    public double SuccessSampleRate { get; set; } = 1.0d;

    public long SlowRequestThresholdMilliseconds { get; set; } = 3000;
}
