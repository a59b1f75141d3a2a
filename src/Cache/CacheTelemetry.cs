using System.Diagnostics;
using System.Diagnostics.Metrics;
using Weltetor.Wildcat.Shared.Telemetry;

namespace Weltetor.Wildcat.Shared.Cache;

/// <summary>
/// Measures how long the intercepted repository calls spend answering out of the cache, and what it
/// costs to keep the cache correct after a write. The timer is opened and closed at the edges a change
/// cannot travel across: one request on the API, one Kafka message on a consumer. A synchronous change
/// keeps its timer because the handler's await continuations run on the same logical thread; a
/// message-bound change is parked in the outbox and only enters the timed window when the background
/// relay replays it later, so it is deliberately out of scope. No caller's signature needs to
/// change.
///
/// Labels stay here. Registering an instrument does not create a series; a series appears the first
/// time a value is recorded, and the change tracker is only ever recorded under "change_tracker". So the
/// interceptor and the source are chosen where each is known, and the vocabulary stays in one
/// place.
/// </summary>
public static class CacheTelemetry
{
    /// <summary>
    /// AsyncLocal carries the start time along await continuations. A value of 0 means Start was
    /// not called in this flow.
    /// </summary>
    private static readonly AsyncLocal<long> _startTimestamp = new();

    private static readonly Histogram<double> _lookupDuration = Histograms.Duration("cache.lookup.duration",
        "Time to answer one intercepted repository call, by interceptor and by where the answer came from.");

    private static readonly Histogram<double> _invalidateDuration = Histograms.Duration("cache.invalidate.duration",
        "Time to invalidate the cache for one batch of saved entities, by cache type.");

    /// <summary>Marks the start of the operation whose cache lookups are being measured.</summary>
    public static void Start() => _startTimestamp.Value = Stopwatch.GetTimestamp();

    /// <summary>
    /// Milliseconds since <see cref="Start"/>, or zero when nothing was marked.
    /// </summary>
    public static double Elapsed()
    {
        var start = _startTimestamp.Value;
        // When Start was never called this returns 0 instead of a time measured from tick zero.
        return start == 0 ? 0 : Stopwatch.GetElapsedTime(start).TotalMilliseconds;
    }

    /// <summary>
    /// Records the time since <see cref="Start"/>. Does nothing when nothing was marked, which is how a
    /// lookup that was never measured stays out of the histogram instead of recording zero.
    /// </summary>
    public static double Record(string interceptor, SourceType sourceType)
    {
        var start = _startTimestamp.Value;
        // An unmarked flow records nothing, so no zero samples are added to the histogram.
        if (start == 0)
        {
            return 0;
        }

        var elapsedMs = Stopwatch.GetElapsedTime(start).TotalMilliseconds;

        _lookupDuration.Record(elapsedMs,
            new KeyValuePair<string, object?>("interceptor", interceptor),
            new KeyValuePair<string, object?>("source", SourceTag(sourceType)));

        return elapsedMs;
    }

    /// <summary>
    /// Records the wall-clock time of one cache invalidation pass, from the start timestamp the caller
    /// took before any work. Returns the elapsed milliseconds so the caller can reuse the measurement
    /// for its log line instead of taking a second clock reading.
    /// </summary>
    public static double RecordInvalidation(string cacheType, long start)
    {
        // The start must be a Stopwatch.GetTimestamp value. It is not checked here.
        var elapsedMs = Stopwatch.GetElapsedTime(start).TotalMilliseconds;

        _invalidateDuration.Record(elapsedMs, new KeyValuePair<string, object?>("cache_type", cacheType));

        return elapsedMs;
    }

    /// <summary>
    /// Any value other than Database or ChangeTracker is labelled "cache".
    /// </summary>
    private static string SourceTag(SourceType sourceType) => sourceType switch
    {
        SourceType.Database => "database",
        SourceType.ChangeTracker => "change_tracker",
        _ => "cache",
    };
}
