/*
 * Applies Hangfire's recommended JSON serializer settings with project overrides and returns the
 * configuration for chaining. Nulls are kept, dates are normalized to UTC, and
 * HangfireContractResolver supplies the contracts.
 */
using System;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Resolvers;
using Hangfire;
using Hangfire.Annotations;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;

public static class HangfireSettingsExtensions
{
    public static IGlobalConfiguration UseHangfireSerializerSettings(
        [NotNull] this IGlobalConfiguration configuration
    )
    {
        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        configuration.UseRecommendedSerializerSettings(config =>
        {
            // Preserve .GetType() when serializing to have child class serialized and deserialized as expected when using list of abstract types
            config.TypeNameHandling = TypeNameHandling.Auto;
            config.NullValueHandling = NullValueHandling.Include;
            // DateTime values are converted to UTC when serialized and deserialized, so jobs read
            // back dates of Utc kind.
            config.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            config.ContractResolver = new HangfireContractResolver();
        });

        return configuration;
    }
}
