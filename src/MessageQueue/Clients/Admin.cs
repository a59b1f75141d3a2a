/*
 * Exposes Kafka topic administration with unprefixed topic names. Each operation that takes a name
 * adds the configured TopicPrefix before calling the wrapped Kafka admin client, and names read
 * back from the broker have the prefix stripped. Creating a topic turns the settings into broker
 * configs and a clamped partition count. Listing loads cluster metadata into Topic and Partition
 * objects and, when asked, fills in each partition's start and end offsets through a short-lived
 * consumer. GetTopicInfoAsync adds one offset per consumer group for every partition of the
 * requested topics, and the wrapped client created in the constructor is released through Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MessageQueue.Kafka;
using Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients;
using Confluent.Kafka.Admin;
using Serilog;

namespace Weltetor.Wildcat.Shared.MessageQueue.Clients
{
    public class Admin : IAdmin
    {
        /// <summary>
        /// Lower-level admin client, created by the constructor and owned by this instance; it is
        /// released in Dispose(bool).
        /// </summary>
        private readonly Kafka.Clients.Admin _admin;
        /// <summary>
        /// Source of the topic prefix and of the offset-read timeout used throughout.
        /// </summary>
        private readonly KafkaClientSettings _settings;
        private readonly ILogger _logger;

        public Admin(KafkaClientSettings settings, ILogger logger)
        {
            _logger = logger;
            _settings = settings;
            _admin = new Kafka.Clients.Admin(settings, logger);
        }

        /// <summary>
        /// Creates a topic with all settings
        /// </summary>
        public async Task CreateTopic(MessageQueueTopicSettings messageQueueTopicSettings)
        {
            // Topic-level configs sent with the creation request. A retention key is added only
            // when its setting has a value, so an absent setting leaves the broker default in
            // place.
            var configs = new Dictionary<string, string>();

            if (messageQueueTopicSettings.RetationBytes.HasValue)
            {
                // Zero or negative retention is sent as -1, which Kafka treats as unlimited. For
                // example, 0 bytes becomes "-1" and 1073741824 is sent unchanged.
                if (messageQueueTopicSettings.RetationBytes.Value > 0)
                    configs.Add("retention.bytes", messageQueueTopicSettings.RetationBytes.Value.ToString());
                else
                    configs.Add("retention.bytes", "-1");
            }

            if (messageQueueTopicSettings.RetentionTime.HasValue)
            {
                // Time follows the same rule and is sent in milliseconds: 7 days gives
                // "604800000", and TimeSpan.Zero gives "-1".
                if (messageQueueTopicSettings.RetentionTime.Value > TimeSpan.Zero)
                    configs.Add("retention.ms", messageQueueTopicSettings.RetentionTime.Value.TotalMilliseconds.ToString());
                else
                    configs.Add("retention.ms", "-1");
            }

            // Fixed maximum message size, set on every created topic whatever the settings object
            // holds.
            configs.Add("max.message.bytes", "10485880");

            // The partition count is clamped to 1..100000 and written back onto the caller's
            // settings object. So 0 becomes 1, and the caller sees the changed value afterwards.
            messageQueueTopicSettings.Partitions = Math.Clamp(messageQueueTopicSettings.Partitions, 1, 100000);

            // A blank name throws here, before any broker call is made.
            if (string.IsNullOrWhiteSpace(messageQueueTopicSettings.Name))
                throw new ApplicationException("Name is missing when trying to create kafka topic.");

            var topicName = messageQueueTopicSettings.Name;
            // The prefix is prepended only when set; for example, prefix "dev." and name "orders"
            // create "dev.orders".
            if (!string.IsNullOrEmpty(_settings.TopicPrefix))
                topicName = _settings.TopicPrefix + topicName;

            await _admin.CreateTopic(topicName, messageQueueTopicSettings.Partitions, configs);
        }

        /// <summary>
        /// Deletes a topic
        /// </summary>
        public async Task DeleteTopic(string topicName)
        {
            // Callers pass the unprefixed name, the same form GetTopics returns.
            var realTopicName = topicName;
            if (!string.IsNullOrEmpty(_settings.TopicPrefix))
                realTopicName = _settings.TopicPrefix + realTopicName;

            try
            {
                await _admin.DeleteTopic(new[] { realTopicName }, TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
            }
            catch (Confluent.Kafka.Admin.DeleteTopicsException ex)
            {
                // A Local_Partial error is logged as a warning and swallowed, so the call
                // completes normally. Any other delete error is rethrown.
                if (ex.Error.Code == Confluent.Kafka.ErrorCode.Local_Partial)
                {
                    _logger.Warning("Kafka topic exists: {Reason}", ex.Error.Reason);
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Standard dispose pattern: releases the wrapped admin client and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Task<Dictionary<string, string>> GetTopicConfig(string topic)
        {
            // The prefix is added here, so callers pass the unprefixed name.
            if (!string.IsNullOrEmpty(_settings.TopicPrefix))
            {
                topic = _settings.TopicPrefix + topic;
            }
            return _admin.GetTopicConfig(topic);
        }

        /// <summary>
        /// Lists every topic under the prefix, with offsets filled in only when includeOffsets is
        /// true.
        /// </summary>
        public IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets)
        {
            var topics = GetTopicsRaw();
            return WithOffsets(topics, includeOffsets);
        }

        /// <summary>
        /// A null topicNames lists all topics, like the single-argument overload; otherwise only
        /// the named topics are fetched from metadata.
        /// </summary>
        public IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets, IReadOnlyCollection<string>? topicNames)
        {
            var topics = GetTopicsRaw(topicNames);
            return WithOffsets(topics, includeOffsets);
        }

        /// <summary>
        /// Builds a report for the named topics: first each partition's start and end offsets, then
        /// an offset for each consumer group on each partition.
        /// </summary>
        public async Task<IReadOnlyCollection<ITopic>> GetTopicInfoAsync(IReadOnlyCollection<string> topics)
        {
            var result = new List<ITopic>();

            // One consumer serves every offset read in this block and is disposed before the group
            // queries start.
            using (var consumer = new Kafka.Clients.Consumer(_settings, _logger))
            {
                // All metadata is loaded and then matched case-insensitively against the requested
                // names. Requested names with no matching topic are simply absent from the result.
                foreach (Topic topic in GetTopicsRaw())
                {
                    if (topics.Any(i => string.Equals(i, topic.Name, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        foreach (Partition partition in topic.Partitions)
                        {
                            // The read uses the prefixed broker name; a null TopicPrefix
                            // concatenates as an empty string. The timeout defaults to 20 seconds
                            // when the settings give none.
                            var (partitionStartOffset, partitionEndOffset) = consumer.GetOffsets(_settings.TopicPrefix + topic.Name, partition.Number, _settings.Timeout ?? TimeSpan.FromSeconds(20));
                            partition.SetOffsets(partitionStartOffset, partitionEndOffset);
                        }

                        result.Add(topic);
                    }
                }
            }

            var groups = await _admin.GetGroupData();
            // With no groups, each selected partition gets AddConsumer(null) and the offset query
            // is skipped.
            if (groups.Count == 0)
            {
                // No consumer group returned no partition consumers
                foreach (var partition in result.SelectMany(i => i.Partitions).Cast<Partition>())
                {
                    partition.AddConsumer(null);
                }
                return result;
            }

            // Every group is queried for every selected partition. For example, 2 topics with 3
            // partitions each and 4 groups give 24 entries.
            var topicParitions = new List<Kafka.Clients.Admin.ConsumerGroupTopicPartition>();
            foreach (var topic in result)
            {
                foreach (Partition partition in topic.Partitions)
                {
                    foreach (var group in groups)
                    {
                        topicParitions.Add(new Kafka.Clients.Admin.ConsumerGroupTopicPartition(group.Group, _settings.TopicPrefix + topic.Name, partition.Number));
                    }
                }
            }

            var partitionOffsets = await _admin.GetConsumerOffsets(topicParitions);
            foreach (var item in partitionOffsets)
            {
                // Returned names carry the prefix, so it is stripped before matching back onto the
                // result. Matching uses case-insensitive topic name and then partition number, and
                // entries with no match are ignored.
                var topicName = StripTopicPrefix(item.GroupTopicPartition.Topic);
                var topic = result.FirstOrDefault(i => string.Equals(i.Name, topicName, StringComparison.CurrentCultureIgnoreCase));
                if (topic != null)
                {
                    var partition = topic.Partitions.Cast<Partition>().FirstOrDefault(i => i.Number == item.GroupTopicPartition.Partition);
                    if (partition != null)
                    {
                        partition.AddConsumer(new PartitionConsumer(item.GroupTopicPartition.Group, item.Offset));
                    }
                }
            }

            // Partitions that no returned offset touched still have null Consumers; they get
            // AddConsumer(null), as in the no-groups case.
            foreach (var partition in result.SelectMany(i => i.Partitions).Cast<Partition>().Where(i => i.Consumers == null))
            {
                // no consumers for partition
                partition.AddConsumer(null);
            }

            return result;
        }

        /// <summary>
        /// Sets # of partitions for topic
        /// </summary>
        public Task SetPartitions(string topicName, int partitions)
        {
            // The caller passes the unprefixed name; the prefix is added here.
            if (!string.IsNullOrEmpty(_settings.TopicPrefix))
                topicName = _settings.TopicPrefix + topicName;

            return _admin.SetPartitions(topicName, partitions);
        }

        /// <summary>
        /// Changes topic config on the fly
        /// </summary>
        public Task SetTopicConfig(string topicName, string config, string value)
        {
            // As with the other topic operations, the prefix is added here.
            if (!string.IsNullOrEmpty(_settings.TopicPrefix))
                topicName = _settings.TopicPrefix + topicName;

            return _admin.SetTopicConfig(topicName, config, value);
        }

        /// <summary>
        /// Reads full cluster metadata. Without a prefix every topic is kept as named; with one,
        /// only names starting with it are kept and the prefix is cut off. So "dev.orders" becomes
        /// "orders", and "prod.orders" is skipped. Partitions carry only their ids, with no
        /// offsets.
        /// </summary>
        protected List<Topic> GetTopicsRaw()
        {
            var topics = new List<Topic>();

            Topic dataTopic;
            foreach (var item in _admin.GetMetadata().Topics)
            {
                if (string.IsNullOrEmpty(_settings.TopicPrefix))
                {
                    dataTopic = new Topic(
                        item.Name,
                        item.Partitions.Select(i =>
                            new Partition(i.PartitionId)).ToList());
                }
                else
                {
                    if (!item.Name.StartsWith(_settings.TopicPrefix))
                    {
                        continue;
                    }

                    dataTopic = new Topic(
                        item.Name.Substring(_settings.TopicPrefix.Length),
                        item.Partitions.Select(i =>
                            new Partition(i.PartitionId)).ToList());
                }
                topics.Add(dataTopic);
            }

            return topics;
        }

        protected List<Topic> GetTopicsRaw(IReadOnlyCollection<string>? topicNames)
        {
            if (topicNames == null)
            {
                return GetTopicsRaw();
            }

            // Blank names are dropped, the prefix is added, and duplicates that differ only in
            // case are merged. For example, ["a","A"," "] with prefix "p." asks only for "p.a".
            var metadataTopicNames = topicNames
                .Where(i => !string.IsNullOrWhiteSpace(i))
                .Select(i => string.IsNullOrEmpty(_settings.TopicPrefix) ? i : _settings.TopicPrefix + i)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            var topics = new List<Topic>(metadataTopicNames.Count);
            // When no names are left, an empty list is returned without a metadata call.
            if (metadataTopicNames.Count == 0)
            {
                return topics;
            }

            // Topics are built from whatever the metadata call returns; the log below compares
            // that count with the number requested.
            foreach (var item in _admin.GetMetadata(metadataTopicNames).Topics)
            {
                topics.Add(new Topic(
                    StripTopicPrefix(item.Name),
                    item.Partitions.Select(i => new Partition(i.PartitionId)).ToList()));
            }

            _logger.Information(
                "Fetched Kafka metadata for {TopicCount} of {RequestedTopicCount} requested topics",
                topics.Count,
                metadataTopicNames.Count);

            return topics;
        }

        /// <summary>
        /// Names that do not start with the prefix, or any name when no prefix is set, are returned
        /// unchanged.
        /// </summary>
        protected string StripTopicPrefix(string topic)
        {
            if (!string.IsNullOrEmpty(_settings.TopicPrefix) && topic.StartsWith(_settings.TopicPrefix))
            {
                topic = topic.Substring(_settings.TopicPrefix.Length);
            }

            return topic;
        }

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false, nothing is released.
            if (!disposing)
                return;

            _admin?.Dispose();
        }

        /// <summary>
        /// Returns the same list it receives, after filling offsets in place when asked. A consumer
        /// is created only when includeOffsets is true and is disposed in finally, even if an
        /// offset read throws.
        /// </summary>
        private IReadOnlyCollection<ITopic> WithOffsets(List<Topic> topics, bool includeOffsets)
        {
            Kafka.Clients.Consumer? consumer = null;

            try
            {
                if (includeOffsets)
                    consumer = new Kafka.Clients.Consumer(_settings, _logger);

                foreach (Topic topic in topics)
                {
                    if (consumer != null)
                    {
                        foreach (Partition partition in topic.Partitions)
                        {
                            var (partitionStartOffset, partitionEndOffset) = consumer.GetOffsets(_settings.TopicPrefix + topic.Name, partition.Number, _settings.Timeout ?? TimeSpan.FromSeconds(20));
                            partition.SetOffsets(partitionStartOffset, partitionEndOffset);
                        }
                    }
                }

                return topics;
            }
            finally
            {
                consumer?.Dispose();
            }
        }
    }
}
