/*
 * Wraps the standard typed logger and rewrites Error and Critical entries to Warning for
 * categories under the health-checks namespace. All other categories and levels pass through
 * unchanged. IsEnabled checks the rewritten level, so filtering matches what is actually written.
 */
using Microsoft.Extensions.Logging;
using System;

#nullable disable
namespace Weltetor.Wildcat.Shared.Logging;

public sealed class HealthCheckErrorDemotingLogger<T> : ILogger<T>, ILogger
{
  private const string HealthChecksCategoryPrefix = "Microsoft.Extensions.Diagnostics.HealthChecks";
  private readonly ILogger _logger;
  private readonly bool _demote;

  public HealthCheckErrorDemotingLogger(ILoggerFactory factory)
  {
    if (factory == null)
      throw new ArgumentNullException(nameof (factory));
    // Builds Logger<T> directly from the factory instead of resolving ILogger<T>, because
    // ILogger<> is mapped to this wrapper and resolving it would return the wrapper again.
    this._logger = new Microsoft.Extensions.Logging.Logger<T>(factory);
    this._demote = typeof (T).FullName != null && typeof (T).FullName.StartsWith(HealthChecksCategoryPrefix, StringComparison.Ordinal);
  }

  IDisposable ILogger.BeginScope<TState>(TState state) => this._logger.BeginScope<TState>(state);

  bool ILogger.IsEnabled(LogLevel logLevel) => this._logger.IsEnabled(this.Demote(logLevel));

  void ILogger.Log<TState>(
    LogLevel logLevel,
    EventId eventId,
    TState state,
    Exception exception,
    Func<TState, Exception, string> formatter)
  {
    this._logger.Log<TState>(this.Demote(logLevel), eventId, state, exception, formatter);
  }

  private LogLevel Demote(LogLevel logLevel)
  {
    // Example: an Error from a category starting with the prefix is written as Warning, while
    // Information stays Information.
    return this._demote && (logLevel == LogLevel.Error || logLevel == LogLevel.Critical) ? LogLevel.Warning : logLevel;
  }
}
