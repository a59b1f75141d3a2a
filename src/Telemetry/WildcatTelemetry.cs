using System;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Process-wide OpenTelemetry facade for the Wildcat estate. Every project-owned span is
/// started through <see cref="Source"/> and every project-owned instrument is registered on
/// <see cref="Meter"/>. Until <see cref="Initialize"/> runs both use a default name.
/// </summary>
public static class WildcatTelemetry
{
    public const string NamePrefix = "Wildcat.";

    private static readonly object _gate = new object();

    /// <summary>
    /// Holds multiplexers added before any instrumentation is bound; guarded by _gate.
    /// </summary>
    private static readonly List<StackExchange.Redis.IConnectionMultiplexer> _pendingRedisConnections =
        new List<StackExchange.Redis.IConnectionMultiplexer>();

    private static OpenTelemetry.Instrumentation.StackExchangeRedis.StackExchangeRedisInstrumentation _redisInstrumentation;

    /// <summary>
    /// Replaced by Initialize, so callers should read Source each time instead of caching it.
    /// </summary>
    private static ActivitySource _source = new ActivitySource("Wildcat.Shared");

    private static Meter _meter = new Meter("Wildcat.Shared");

    public static string ActivitySourceName { get; private set; } = "Wildcat.Shared";

    public static ActivitySource Source => _source;

    public static Meter Meter => _meter;

    public static bool MongoDbInstrumentationEnabled { get; private set; }

    public static bool RedisInstrumentationEnabled { get; private set; }

    public static bool MediatRInstrumentationEnabled { get; private set; }

    public static bool Enabled { get; private set; }

    /// <summary>
    /// Starts a project-owned root activity (for schedulers/workers) with optional
    /// <paramref name="links"/>. Returns a disposable scope that restores the previous
    /// <see cref="Activity.Current"/> when disposed; unusable scopes are a no-op.
    /// </summary>
    public static RootActivityScope StartRootActivity(string name, string workload, Guid? correlationId = null, ActivityLink[] links = null)
    {
        // Without listeners StartActivity would return null anyway; checking first skips changing
        // Activity.Current.
        if (string.IsNullOrEmpty(name) || !Source.HasListeners())
        {
            return default;
        }

        var previous = Activity.Current;
        // Clearing Current first makes the new activity a root instead of a child of the caller's
        // span.
        Activity.Current = null;

        // A default parent context with Current cleared yields a new trace ID; links keep any
        // relation to the caller's trace.
        var activity = Source.StartActivity(name, ActivityKind.Internal, default(ActivityContext), null, links);
        if (activity == null)
        {
            // Restores Current when sampling declines, since no scope is returned to do it.
            Activity.Current = previous;
            return default;
        }

        if (!string.IsNullOrEmpty(workload))
        {
            activity.SetTag("weltetor.workload", workload);
        }

        if (correlationId != null)
        {
            activity.SetTag("weltetor.correlation_id", correlationId.Value.ToString());
        }

        return new RootActivityScope(activity, previous);
    }

    /// <summary>
    /// May be called more than once; each call swaps in a new source and meter named NamePrefix
    /// plus the service name.
    /// </summary>
    public static void Initialize(string serviceName, TelemetryOptions options)
    {
        if (string.IsNullOrWhiteSpace(serviceName))
        {
            throw new ArgumentException("A service name is required.", nameof(serviceName));
        }

        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        lock (_gate)
        {
            var name = NamePrefix + serviceName;
            var previousSource = _source;
            var previousMeter = _meter;

            // New instances are published before the old ones are disposed, so readers never see a
            // disposed source or meter.
            _source = new ActivitySource(name);
            _meter = new Meter(name);
            ActivitySourceName = name;
            MongoDbInstrumentationEnabled = options.MongoDb;
            RedisInstrumentationEnabled = options.Redis;
            MediatRInstrumentationEnabled = options.MediatR;
            Enabled = true;

            // Disposing ends the old source's activities for listeners and stops instruments
            // created on the old meter.
            previousSource.Dispose();
            previousMeter.Dispose();
        }
    }

    /// <summary>
    /// Binds or swaps the Redis instrumentation and replays connections buffered since the last bind.
    /// </summary>
    public static void RegisterRedisInstrumentation(OpenTelemetry.Instrumentation.StackExchangeRedis.StackExchangeRedisInstrumentation instrumentation)
    {
        if (instrumentation == null)
        {
            return;
        }

        // The copy is taken under the lock, but AddConnection runs outside it to keep the lock
        // short.
        var pending = new List<StackExchange.Redis.IConnectionMultiplexer>();

        lock (_gate)
        {
            // A later call replaces the instrumentation, but connections already handed to the
            // previous one are not moved.
            _redisInstrumentation = instrumentation;
            pending.AddRange(_pendingRedisConnections);
            _pendingRedisConnections.Clear();
        }

        foreach (var connection in pending)
        {
            instrumentation.AddConnection(connection);
        }
    }

    /// <summary>
    /// Registers an existing multiplexer with Redis instrumentation; buffered until bind if needed.
    /// </summary>
    public static void AddRedisConnection(StackExchange.Redis.IConnectionMultiplexer connection)
    {
        // RedisInstrumentationEnabled is false until Initialize runs, so earlier connections are
        // dropped rather than buffered.
        if (connection == null || !RedisInstrumentationEnabled)
        {
            return;
        }

        OpenTelemetry.Instrumentation.StackExchangeRedis.StackExchangeRedisInstrumentation instrumentation;
        lock (_gate)
        {
            // Reading and buffering under one lock ensures a connection added during a bind is
            // either replayed or given to the new instrumentation, never lost.
            instrumentation = _redisInstrumentation;
            if (instrumentation == null)
            {
                // Connections may be created before the instrumentation is bound;
                // buffer until it is registered.
                _pendingRedisConnections.Add(connection);
                return;
            }
        }

        instrumentation.AddConnection(connection);
    }
}
