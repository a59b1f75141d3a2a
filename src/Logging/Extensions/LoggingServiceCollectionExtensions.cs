/*
 * Adds an open-generic singleton mapping so that ILogger<T> resolves to
 * HealthCheckErrorDemotingLogger<T>. The container uses the last registration, so call this after
 * the default logging setup.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

#nullable disable
namespace Weltetor.Wildcat.Shared.Logging.Extensions;

public static class LoggingServiceCollectionExtensions
{
  public static IServiceCollection AddHealthCheckErrorLogDemotion(this IServiceCollection services)
  {
    if (services == null)
      throw new ArgumentNullException(nameof (services));
    services.AddSingleton(typeof (ILogger<>), typeof (HealthCheckErrorDemotingLogger<>));
    return services;
  }
}
