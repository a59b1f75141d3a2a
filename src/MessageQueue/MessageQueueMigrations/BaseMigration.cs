/*
 * Base for queue migrations, holding cache, tracker and service-scope references assigned through
 * public setters, plus a version check shared by subclasses.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations
{
    public abstract class BaseMigration
    {
        public ICacheDatabase CacheDatabase { get; set; }

        public ICacheHashSet MigrationTracker { get; set; }

        public IServiceScope MigrationScope { get; set; }

        /// <summary>
        /// Returns false when no version was recorded; otherwise compares the recorded version with
        /// the configured TopicVersion.
        /// </summary>
        protected bool IsTopicUpToDate(MessageQueueTopicSettings messageQueueSettings, QueueMigrationMetadata previousData)
        {
            if (previousData?.Version == null)
            {
                return false;
            }
            return previousData.Version >= messageQueueSettings?.TopicVersion;
        }
    }
}
