/*
 * Brings one Kafka topic in line with its configured settings and returns the version it was
 * migrated to. ExecuteAsync resolves the topic's own settings and then takes one of three paths. A
 * topic that is already up to date only has its retention and partition count checked and yields
 * null. An existing topic with no recorded version is adopted. In every other case the topic is
 * deleted when a version is configured and is then created. Each admin change is followed by
 * polling the topic listing or config once a second until the broker reflects it.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations
{
    public sealed class TopicMigration : BaseMigration, IQueueMigration
    {
        private readonly string _topic;

        public TopicMigration(int order,
                               string name)
        {
            Order = order;
            _topic = name;
        }

        public int Order { get; }


        /// <summary>
        /// Built from the topic name, so each topic's migration has its own name.
        /// </summary>
        public string Name => $"TopicMigration_{_topic}";

        /// <summary>
        /// Null means nothing new to record; otherwise the returned metadata carries the version
        /// that was applied.
        /// </summary>
        public async Task<QueueMigrationMetadata> ExecuteAsync(MessageQueueTopicSettings messageQueueSettings,
                                                                  QueueMigrationMetadata previousData,
                                                                  IAdmin admin)
        {
            var metadata = await CreateTopic(_topic, messageQueueSettings, previousData, admin);
            if (metadata is null)
            {
                return null;
            }
            return metadata;
        }

        private async Task<QueueMigrationMetadata> CreateTopic(
            string topicName,
            MessageQueueTopicSettings messageQueueSettings,
            QueueMigrationMetadata previousData,
            IAdmin admin)
        {
            // Ensure we don't mutate the original settings object
            var topicSettings = GetTopicSpecificSettings(topicName, messageQueueSettings);

            // Already at or past the configured version, so only drift in retention and partition
            // count is corrected.
            if (IsTopicUpToDate(topicSettings, previousData))
            {
                await CheckSettings(topicSettings, admin);
                await CheckPartitionCount(topicSettings, admin);
                return null;
            }

            // First run against a topic that already exists: its data is kept and the current
            // version is recorded.
            if (previousData?.Version == null && admin.GetTopics(false).Any(i => string.Equals(i.Name, topicName, StringComparison.OrdinalIgnoreCase)))
            {
                await CheckSettings(topicSettings, admin);
                await CheckPartitionCount(topicSettings, admin);
                return new QueueMigrationMetadata(
                    topicSettings.TopicVersion);
            }

            // With a configured version the existing topic is deleted, and the delete repeats
            // until the listing no longer shows it; with no version the topic is left in place.
            if (topicSettings.TopicVersion != null)
            {
                while (admin.GetTopics(false).Any(i => string.Equals(i.Name, topicName,
                                                                StringComparison.OrdinalIgnoreCase)))
                {
                    await admin.DeleteTopic(topicName);
                    await Task.Delay(1000);
                }
            }

            // CreateTopic is retried every second until the topic is listed; partition count is
            // not checked on this path.
            do
            {
                await admin.CreateTopic(topicSettings);
                await Task.Delay(1000);
            }
            while (!admin.GetTopics(false).Any(i => string.Equals(i.Name, topicName, StringComparison.OrdinalIgnoreCase)));

            await CheckSettings(topicSettings, admin);

            return new QueueMigrationMetadata(
                    topicSettings.TopicVersion);
        }

        /// <summary>
        /// Uses the TopicSettings entry whose name matches case-insensitively, falling back to the
        /// shared settings, and returns a copy named for this topic; for example, topic orders with
        /// an entry named Orders takes that entry's values.
        /// </summary>
        private MessageQueueTopicSettings GetTopicSpecificSettings(string topicName, MessageQueueTopicSettings messageQueueSettings)
        {
            var topicSetting = messageQueueSettings.TopicSettings?.FirstOrDefault(i => string.Equals(i.Name, topicName, StringComparison.OrdinalIgnoreCase)) ?? messageQueueSettings;
            return topicSetting.CopyWithName(topicName);
        }

        /// <summary>
        /// Waits for the topic's config to appear, corrects retention.bytes and retention.ms, and
        /// after any change runs again, so it returns only once the broker reports the wanted
        /// values.
        /// </summary>
        private async Task CheckSettings(MessageQueueTopicSettings messageQueueTopicSettings,
                                            IAdmin admin)
        {
            var topicConfig = await admin.GetTopicConfig(messageQueueTopicSettings.Name);
            while (topicConfig is null || topicConfig.Count == 0)
            {
                await Task.Delay(1000);
                topicConfig = await admin.GetTopicConfig(messageQueueTopicSettings.Name);
            }

            var wasConfigUpdated = false;

            // A null or non-positive limit maps to -1, meaning unlimited retention in Kafka, as
            // Admin.CreateTopic sends it.
            var retentionBytes = messageQueueTopicSettings.RetationBytes is null or <= 0 ? -1 : messageQueueTopicSettings.RetationBytes.Value;
            if (long.Parse(topicConfig["retention.bytes"]) != retentionBytes)
            {
                await admin.SetTopicConfig(messageQueueTopicSettings.Name,
                                               "retention.bytes",
                                               retentionBytes.ToString());
                wasConfigUpdated = true;
            }
            // Same mapping for time, in milliseconds: 7 days gives 604800000, and null or zero
            // gives -1.
            var retentionTime = messageQueueTopicSettings.RetentionTime is null || messageQueueTopicSettings.RetentionTime.Value <= TimeSpan.Zero ? -1 : Convert.ToInt64(messageQueueTopicSettings.RetentionTime.Value.TotalMilliseconds);
            if (long.Parse(topicConfig["retention.ms"]) != retentionTime)
            {
                await admin.SetTopicConfig(messageQueueTopicSettings.Name,
                                               "retention.ms",
                                               retentionTime.ToString());
                wasConfigUpdated = true;
            }
            if (wasConfigUpdated)
            {
                await CheckSettings(messageQueueTopicSettings, admin);
            }
        }

        /// <summary>
        /// Creates the topic if it is absent, or raises its partition count when it is below the
        /// setting, then waits for the listing and checks again; a count above the setting is left
        /// unchanged. With 6 configured and 3 present, partitions go to 6, the wait lasts until a
        /// count of at least 6 is listed, and the next check changes nothing.
        /// </summary>
        private async Task CheckPartitionCount(MessageQueueTopicSettings messageQueueTopicSettings, IAdmin admin)
        {
            var createdTopic = admin.GetTopics(false).FirstOrDefault(i => string.Equals(i.Name, messageQueueTopicSettings.Name, StringComparison.OrdinalIgnoreCase));
            var updateConfig = false;
            if (createdTopic == null)
            {
                // Create the topic if it doesn't exist
                await admin.CreateTopic(messageQueueTopicSettings);
                updateConfig = true;
            }
            else if (createdTopic.Partitions.Count < messageQueueTopicSettings.Partitions)
            {
                // Update partitions if needed
                await admin.SetPartitions(messageQueueTopicSettings.Name, messageQueueTopicSettings.Partitions);
                updateConfig = true;
            }
            if (updateConfig)
            {
                // Waits for the listing to show the new topic, or the raised partition count, before checking again.
                while (!admin.GetTopics(false).Any(i => string.Equals(i.Name, messageQueueTopicSettings.Name, StringComparison.OrdinalIgnoreCase)
                                                   && (createdTopic == null || i.Partitions.Count >= messageQueueTopicSettings.Partitions)))
                {
                    await Task.Delay(1000);
                }
                // The recursive pass confirms the change and ends once no update is needed.
                await CheckPartitionCount(messageQueueTopicSettings, admin);
            }
        }
    }
}
