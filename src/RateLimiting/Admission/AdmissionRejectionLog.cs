using Microsoft.Extensions.Options;

using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>Writes the rejection log lines, at most one per partition in each <see cref="AdmissionControlOptions.LogIntervalSeconds">logging interval</see>, so a flood produces a single maintained line per partition whose count field tracks the events since the last line instead of filling the log store. Enforced rejections are logged at WARNING and selection-only rejections at INFORMATION so the two are distinguishable downstream.</summary>
public sealed class AdmissionRejectionLog
{
    private readonly TimeProvider _time;

    private readonly RateLimitMetrics _metrics;

    private readonly ILogger _logger;

    private readonly TimeSpan _interval;

    private readonly int _maximumEntries;

    private readonly object _sync = new();

    private readonly Dictionary<string, Entry> _entries = new(StringComparer.Ordinal);

    public AdmissionRejectionLog(IOptions<AdmissionControlOptions> options, TimeProvider time, RateLimitMetrics metrics, ILogger logger)
    {
        _time=time;
        _metrics=metrics;
        _logger=logger;
        _interval=TimeSpan.FromSeconds(options.Value.LogIntervalSeconds);
        _maximumEntries=options.Value.MaximumLoggedPartitions;
    }

    /// <summary>Records one rejection and logs the partition's line when its logging interval elapses, returning the number of rejections the line accounts for.</summary>
    public int Record(string policyName, string partition, bool enforced, AdmissionRejectionContext context)
    {
        string key = policyName+"|"+partition;
        DateTimeOffset now = _time.GetUtcNow();
        int count;

        lock (_sync)
        {
            if (_entries.TryGetValue(key, out Entry? entry))
            {
                ++entry.Count;

                // An existing partition inside its interval only accumulates; the count is carried
                // into the next line, so nothing is lost while suppressed.
                if (now-entry.LoggedAt<_interval)
                {
                    return 0;
                }
            }
            else
            {
                // New partitions are admitted only below the cap; a sweep first drops entries
                // whose interval has elapsed, since their next line would start from a fresh count
                // anyway.
                if (_entries.Count>=_maximumEntries)
                {
                    Sweep(now);
                }

                if (_entries.Count>=_maximumEntries)
                {
                    // With the cap still full after the sweep, the rejection is neither stored nor
                    // logged, only counted as an overflow, and zero is returned.
                    _metrics.LogOverflowed();
                    return 0;
                }

                entry=new Entry { Count = 1 };
                _entries.Add(key, entry);
            }

            // Resetting the count and stamping the time inside the lock means concurrent callers
            // cannot both log the same interval's events.
            count=entry.Count;
            entry.Count=0;
            entry.LoggedAt=now;
        }

        // The write happens outside the lock so slow sinks do not serialise every rejection.
        _logger.Write(enforced ? LogEventLevel.Warning: LogEventLevel.Information,
            "Rate limit {RateLimitOutcome} {Policy} for {RuleSet} partition {RateLimitPartition}: {RateLimitCount} requests since the last line; {RequestMethod} {RouteTemplate} client {Client} {ClientVersion} outlet {OutletId} tenant {TenantId} user agent {UserAgent}",
            enforced ? "rejected": "would_reject", policyName, context.RuleSet, partition, count, context.Method, context.RouteTemplate, context.Client, context.ClientVersion, context.OutletId, context.TenantId, context.UserAgent);

        return count;
    }

    private void Sweep(DateTimeOffset now)
    {
        List<string> expired = new();

        foreach (var pair in _entries)
        {
            // Entries whose count has grown since their last line are dropped too, so those
            // suppressed counts vanish from later lines.
            if (now-pair.Value.LoggedAt>=_interval)
            {
                expired.Add(pair.Key);
            }
        }

        foreach (string key in expired)
        {
            _entries.Remove(key);
        }
    }

    private sealed class Entry
    {
        public int Count { get; set; }

        public DateTimeOffset LoggedAt { get; set; }
    }
}
