/*
 * Builds one shared Newtonsoft.Json configuration for Hangfire job data, which keeps null values
 * and turns dates into UTC.
 */
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Resolvers;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire
{
    public static class HangfireSettings
    {
        /// <summary>
        /// Every object and array gets a $type entry, so values declared as a base type or
        /// interface come back as their concrete types.
        /// </summary>
        public static JsonSerializerSettings HangfireSerializerSettings = new()
        {
            TypeNameHandling = TypeNameHandling.All,
            NullValueHandling = NullValueHandling.Include,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            ContractResolver = new HangfireContractResolver()
        };
    }
}
