using Microsoft.Extensions.Logging;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis;

/// <summary>
/// Implements the .NET extensions logging interfaces for Redis multiplexer
/// </summary>
internal sealed class RedisClientLoggerFactory : ILoggerFactory
{
    private readonly ILoggerFactory _loggerFactory;

    /// <summary>
    /// Creates an instance of a RedisClientLoggerFactory using the provided ILoggerFactory instance.
    /// </summary>
    
    /// <param name="loggerFactory">The ILoggerFactory instance</param>
    public RedisClientLoggerFactory(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
    }

    /// <summary>
    /// Adds ILoggerProvider instance to the loggerFactory
    /// </summary>
    /// <param name="provider">The provider to add</param>
    public void AddProvider(ILoggerProvider provider)
    {
        _loggerFactory.AddProvider(provider);
    }

    /// <summary>
    /// Create an ILogger instance of the specified logger type name.
    /// </summary>
    /// <param name="categoryName">The logger's type name</param>
    /// <returns><see cref="Microsoft.Extensions.Logging.ILogger"/> instance</returns>
    public ILogger CreateLogger(string categoryName)
    {
        // Every logger this factory creates is wrapped, so the client's output is filtered no
        // matter which category it asks for.
        return new RedisClientLogger(_loggerFactory.CreateLogger(categoryName));
    }

    /// <summary>
    /// Does not dispose the underlying loggerFactory.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Implements the Microsoft.Extensions.Logging.ILogger for warning logs
    /// </summary>
    private sealed class RedisClientLogger : Microsoft.Extensions.Logging.ILogger
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public RedisClientLogger(Microsoft.Extensions.Logging.ILogger logger)
        {
            _logger = logger;
        }

        IDisposable Microsoft.Extensions.Logging.ILogger.BeginScope<TState>(TState state)
        {
            return _logger.BeginScope(state);
        }

        bool Microsoft.Extensions.Logging.ILogger.IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            // LogLevel.None has the highest numeric value, so it must be excluded explicitly, not
            // just by the Warning threshold.
            return logLevel >= Microsoft.Extensions.Logging.LogLevel.Warning &&
                logLevel != Microsoft.Extensions.Logging.LogLevel.None &&
                _logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Warning);
        }

        void Microsoft.Extensions.Logging.ILogger.Log<TState>(
            Microsoft.Extensions.Logging.LogLevel logLevel,
            EventId eventId,
            TState state,
            Exception? exception,
            Func<TState, Exception?, string> formatter)
        {
            if (logLevel < Microsoft.Extensions.Logging.LogLevel.Warning ||
                logLevel == Microsoft.Extensions.Logging.LogLevel.None)
                return;

            // Error and Critical messages are lowered to Warning, so all client output reaches the
            // host at a single level.
            _logger.Log(Microsoft.Extensions.Logging.LogLevel.Warning, eventId, state, exception, formatter);
        }
    }
}
