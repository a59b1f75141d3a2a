/*
 * Wraps one StackExchange.Redis ConnectionMultiplexer and lets the assembly reach its databases
 * through GetDatabase. The constructor connects from the given ConfigurationOptions and registers
 * the multiplexer with telemetry. It then stores the root key that the base class puts in front of
 * non-global keys, and subscribes logging handlers to the failed, restored, error-message and
 * internal-error events. Dispose removes those handlers before it disposes the multiplexer, and
 * only the first call does either. The failed, restored and internal-error handlers also log the
 * multiplexer's status text.
 */
using Weltetor.Wildcat.Shared.Telemetry;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis;

public sealed class RedisConnection : RedisControlEntity, IRedisConnection
{
    private readonly Serilog.ILogger _logger;
    private readonly StackExchange.Redis.ConfigurationOptions _configurationOptions;
    private readonly ConnectionMultiplexer _connectionMultiplexer;
    /// <summary>
    /// Set before teardown, so only the first Dispose call unregisters the handlers and disposes
    /// the multiplexer.
    /// </summary>
    private bool _disposedValue;

    public RedisConnection(
        StackExchange.Redis.ConfigurationOptions configurationOptions,
        string rootKey,
        Serilog.ILogger logger)
    {
        if (configurationOptions is null)
        {
            throw new ArgumentNullException(nameof(configurationOptions));
        }

        // A null logger falls back to the global Serilog logger, and ForContext tags each event
        // with this class as its source.
        _logger = (logger ?? Serilog.Log.Logger).ForContext<RedisConnection>();

        _configurationOptions = configurationOptions;
        
        // Connect is synchronous, so the constructor blocks while the first connection attempt
        // runs.
        _connectionMultiplexer = ConnectionMultiplexer.Connect(configurationOptions);
        WildcatTelemetry.AddRedisConnection(_connectionMultiplexer);
        
        _logger.Verbose("Created redis connection multiplexer for redis: {RedisHost}", string.Join(", ", configurationOptions.EndPoints));
        
        // A null root key becomes empty, so GetPath then leaves non-global keys without a prefix.
        RootKey = rootKey ?? string.Empty;

        // Subscribing after Connect means events raised during the first connection attempt are
        // not logged here.
        RegisterEventHandlers();
    }

    public override string RootKey { get; }

    public void Dispose()
    {
        if (!_disposedValue)
        {
            _disposedValue = true;
            // Handlers are removed before the multiplexer is disposed, so events raised during
            // shutdown do not reach this instance.
            UnregisterEventHandlers();
            _connectionMultiplexer.Dispose();
        }

        GC.SuppressFinalize(this);
    }

    public override string ToString()
    {
        return _configurationOptions.ToString();
    }

    /// <summary>
    /// -1 asks the multiplexer for its default database.
    /// </summary>
    internal IDatabase GetDatabase(int db = -1) => _connectionMultiplexer.GetDatabase(db);

    private void RegisterEventHandlers()
    {
        if (_logger is null)
        {
            return; // Skip registration if logger is not provided
        }

        _connectionMultiplexer.ConnectionFailed += OnConnectionFailed;
        _connectionMultiplexer.ConnectionRestored += OnConnectionRestored;
        _connectionMultiplexer.ErrorMessage += OnErrorMessage;
        _connectionMultiplexer.InternalError += OnInternalError;
    }

    private void UnregisterEventHandlers()
    {
        if (_logger is null)
        {
            return; // Skip unregistration if logger is not provided
        }

        _connectionMultiplexer.ConnectionFailed -= OnConnectionFailed;
        _connectionMultiplexer.ConnectionRestored -= OnConnectionRestored;
        _connectionMultiplexer.ErrorMessage -= OnErrorMessage;
        _connectionMultiplexer.InternalError -= OnInternalError;
    }

    private void OnConnectionFailed(object? sender, ConnectionFailedEventArgs e)
    {
        _logger.Warning(
            "Redis connection failed. Endpoint: {Endpoint}, FailureType: {FailureType}, ConnectionType: {ConnectionType}, Exception: {ExceptionMessage}",
            e.EndPoint?.ToString(),
            e.FailureType.ToString(),
            e.ConnectionType.ToString(),
            e.Exception?.Message);

        LogCounters("ConnectionFailed");
    }

    private void OnConnectionRestored(object? sender, ConnectionFailedEventArgs e)
    {
        _logger.Information(
            "Redis connection restored. Endpoint: {Endpoint}, FailureType: {FailureType}, ConnectionType: {ConnectionType}",
            e.EndPoint?.ToString(),
            e.FailureType.ToString(),
            e.ConnectionType.ToString());

        LogCounters("ConnectionRestored");
    }

    private void OnErrorMessage(object? sender, RedisErrorEventArgs e)
    {
        _logger.Error("Redis error message: {Message}", e.Message);
    }

    private void OnInternalError(object? sender, InternalErrorEventArgs e)
    {
        _logger.Error(
            e.Exception,
            "Redis internal error. Origin: {Origin}",
            e.Origin.ToString());

        LogCounters("InternalError");
    }

    /// <summary>
    /// Logs a snapshot of the multiplexer's status text. Any exception thrown while reading it is
    /// caught and logged only at Debug, so the event handlers that call this do not throw.
    /// </summary>
    private void LogCounters(string reason)
    {
        try
        {
            // StackExchange.Redis 2.x does not expose detailed pool/connection counters directly.
            var status = _connectionMultiplexer.GetStatus();
            _logger.Information("Redis status ({Reason}): {Status}", reason, status);
        }
        catch (Exception ex)
        {
            if (_logger.IsEnabled(Serilog.Events.LogEventLevel.Debug))
            {
                _logger.Debug(ex, "Failed to get Redis counters for reason {Reason}", reason);
            }
        }
    }
}
