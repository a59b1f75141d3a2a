/*
 * Wraps a Confluent.Kafka admin client to read and change topic configuration, partitions,
 * consumer groups and committed offsets, returning the project's own DTOs. The constructor builds
 * the single `IAdminClient` that every method shares, and `Dispose` releases it. Topic
 * descriptions go through `SelectExistingTopics`, so unknown topics are dropped rather than
 * reported. `SetTopicConfig` calls `GetTopicConfig` first, because it has to resend the topic's
 * full configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using Serilog;
using Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos;


namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients
{
    public class Admin : Client
    {
        /// <summary>
        /// Static and writable, so changing it affects every instance's later admin requests; the
        /// parameterless `GetMetadata` uses its own fixed 20 seconds instead.
        /// </summary>
        public static TimeSpan OperationTimeout = TimeSpan.FromSeconds(20);

        private readonly IAdminClient _adminClient;

        public Admin(IKafkaClientSettings kafkaClientSettings, ILogger logger)
            : base(logger)
        {
            // Copies the configured pairs into a new dictionary so the caller's collection is
            // never modified; null settings start from an empty one.
            AdminClientConfig adminConfig = new AdminClientConfig(kafkaClientSettings.Configs == null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(kafkaClientSettings.Configs));

            // The admin client is built from the config after the base class's `FillInConfig` has
            // processed it.
            _adminClient = new AdminClientBuilder(
                    (IEnumerable<KeyValuePair<string, string>>)
                    FillInConfig(adminConfig, kafkaClientSettings))
                .Build();
        }

        /// <summary>
        /// Translates a batch of topic descriptions into <see cref="ITopic"/> instances, filtering out
        /// non-existing entries.
        /// </summary>
        public static IReadOnlyCollection<ITopic> SelectExistingTopics(
            IEnumerable<TopicDescription> descriptions,
            ILogger? logger)
        {
            // Order follows the input; entries failing with UnknownTopicOrPart are skipped, and
            // any other error is logged but the topic is still kept.
            var retVal = new List<ITopic>();
            foreach (TopicDescription description in descriptions)
            {
                if (description.Error != null && description.Error.IsError)
                {
                    if (description.Error.Code == ErrorCode.UnknownTopicOrPart)
                    {
                        // Topic does not exist; treat as non-existing rather than as an error.
                        continue;
                    }
                    logger?.Warning(
                        "Kafka topic {Topic} described with error {KafkaErrorCode}: {KafkaErrorReason}; treating it as existing",
                        description.Name,
                        description.Error.Code,
                        description.Error.Reason);
                }

                retVal.Add(new Dtos.Topic(description));
            }

            return retVal;
        }

        public async Task<Dictionary<string, string>> GetTopicConfig(string topic)
        {
            var resource = new ConfigResource
            {
                Name = topic,
                Type = ResourceType.Topic
            };

            // One resource is described with the shared timeout.
            List<DescribeConfigsResult> confRes = await _adminClient.DescribeConfigsAsync(new[] { resource }, new DescribeConfigsOptions {RequestTimeout = OperationTimeout});

            if (confRes
                == null || confRes.Count == 0)
            {
                // A null or empty response yields an empty dictionary rather than null.
                return new Dictionary<string, string>(0);
            }

            Dictionary<string, string> retVal = new Dictionary<string, string>();

            // Entries from all results are flattened and keyed by entry name; `Dictionary.Add`
            // throws if two entries share a name.
            foreach (KeyValuePair<string, ConfigEntryResult> i in confRes.SelectMany(i => i.Entries))
            {
                retVal.Add(i
                    .Value.Name, i.Value.Value);
            }

            return retVal;
        }

        public async Task SetTopicConfig(string topic, string config, string value)
        {
            // The current configuration is read first because `AlterConfigs` replaces a resource's
            // whole configuration, and any entry left out would lose its value.
            var currentConfig = await GetTopicConfig(topic);
            Dictionary<ConfigResource, List<ConfigEntry>> resource = new Dictionary<ConfigResource, List<ConfigEntry>>(1);
            var resourceConfigs = new List<ConfigEntry>(currentConfig.Count + 1);
            resource.Add(new ConfigResource

                {
                Name = topic, Type = ResourceType.Topic
            }, resourceConfigs);

            foreach (var i in currentConfig)
            {
                resourceConfigs.Add(new ConfigEntry

                {
                    Name = i.Key, Value = i.Value
                });
            }

            // The name match ignores case. For example, with current {retention.ms=1,
            // cleanup.policy=delete}, a call with "Retention.MS"="5" sends {cleanup.policy=delete,
            // Retention.MS=5}.
            ConfigEntry? currentSetting = resourceConfigs.FirstOrDefault(i => string.Equals(i.Name, config,
                StringComparison.OrdinalIgnoreCase));

            if (currentSetting != null)
            {
                resourceConfigs.Remove(currentSetting);
            }

            resourceConfigs.Add(new ConfigEntry

            {
                Name = config, Value = value
            });

            Logger.Information("Updating topic: {Name} setting config {ConfigName} = {Value}", topic, config, value);

            await _adminClient.AlterConfigsAsync(resource, new AlterConfigsOptions
            {
                RequestTimeout = OperationTimeout,
                ValidateOnly = false
            });
        }
        /// <summary>
        /// Blocks for up to 20 seconds and maps the cluster metadata, returning null if the client
        /// returns none.
        /// </summary>
        public IMetaData? GetMetadata()
        {
            Metadata? res = _adminClient.GetMetadata(TimeSpan.FromSeconds(20));

            if (res == null)
            {
                return null;
            }

            return new MetaData(res);
        }
        public IMetaData? GetMetadata(IReadOnlyCollection<string> topics)
        {
            List<TopicDescription>? res;
            // Blocks on the asynchronous describe call.
            try
            {
                DescribeTopicsResult describeResult = _adminClient
                    .DescribeTopicsAsync(TopicCollection.OfTopicNames(topics),
                        new DescribeTopicsOptions { RequestTimeout = OperationTimeout })
                    .GetAwaiter()
                    .GetResult();

                res = describeResult.TopicDescriptions;
            }
            catch (DescribeTopicsException e)
            {
                // A failed describe still carries per-topic results, so topics that exist survive
                // and missing ones are filtered below.
                res = e.Results.TopicDescriptions;
            }


            // The cast holds because `SelectExistingTopics` only creates `Dtos.Topic` instances.
            return new MetaData(SelectExistingTopics(res, Logger).Cast<Dtos.Topic>().ToList());
        }

        public Task SetPartitions(string topic, int partitions)
        {
            PartitionsSpecification partition = new PartitionsSpecification
            {
                IncreaseTo = partitions,
                ReplicaAssignments = null,
                Topic = topic
            };

            Logger.Information("Updating topic: {Name} setting partitions: {Value}", topic, partitions);

            // The task is returned unawaited, so request failures surface where the caller awaits
            // it, after the log line has been written.
            return _adminClient.CreatePartitionsAsync(new[] { partition }, new CreatePartitionsOptions
            {
                OperationTimeout = OperationTimeout,
                RequestTimeout = OperationTimeout,
                ValidateOnly = false
            });
        }

        public async Task<IReadOnlyCollection<IGroupData>?> GetGroupData()
        {
            ListConsumerGroupsResult? res = await _adminClient.ListConsumerGroupsAsync(new ListConsumerGroupsOptions
            {
                RequestTimeout = OperationTimeout
            });

            // Returns null when there is no result or no valid listing; only `Valid` groups are
            // mapped.
            if (res?.Valid == null)
            {
                return null;
            }

            return await Task.FromResult(res.Valid.Select(i => new GroupData(i)).ToList());
        }

        public async Task CreateTopic(
            string name,
            int partitions,
            Dictionary<string, string> config)
        {
            TopicSpecification spec = new TopicSpecification
            {
                Name = name,
                NumPartitions = partitions,
                Configs = config
            };

            Logger.Information("Creating topic {Name} with {Partitions} paritions", name, partitions);
            try
            {
                // No options are passed, so the library's default timeouts apply here.
                await _adminClient.CreateTopicsAsync(new[] { spec });
            }
            catch (CreateTopicsException e)
            {
                Logger.Error(e, "Kafka CreateTopic");
                // A single TopicAlreadyExists result is treated as success, which lets the call be
                // repeated for one topic; it is still logged as an error first, and every other
                // failure is rethrown.
                if (e.Results != null
                    && e.Results.Count == 1
                    && e.Results.First().Error.Code == ErrorCode.TopicAlreadyExists)
                {
                    return;
                }

                throw;
            }
        }

        public async Task<IReadOnlyCollection<ConsumerGroupTopicPartitionResult>> GetConsumerOffsets(
            IReadOnlyCollection<ConsumerGroupTopicPartition> offsetQuery)
        {
            // Groups the queries by group name, ignoring case. For example, (g1,t,0), (G1,t,1) and
            // (g2,t,0) become two requests: g1 with t/0 and t/1, and g2 with t/0.
            var query = new List<ConsumerGroupTopicPartitions>();
            foreach (ConsumerGroupTopicPartition item in offsetQuery)
            {
                ConsumerGroupTopicPartitions? groupRequest = query.FirstOrDefault(i =>
                    string.Equals(i.Group, item.Group, StringComparison.OrdinalIgnoreCase));

                if (groupRequest == null)
                {
                    groupRequest = new ConsumerGroupTopicPartitions(item.Group, new List<TopicPartition>());
                    query.Add(groupRequest);
                }

                groupRequest.TopicPartitions.Add(new TopicPartition(item.Topic, item.Partition));
            }

            var result = new List<ConsumerGroupTopicPartitionResult>();

            foreach (ConsumerGroupTopicPartitions i in query)
            {
                // One request is sent per group, and `RequireStableOffsets` asks for committed
                // offsets only.
                foreach (ListConsumerGroupOffsetsResult offset in await _adminClient.ListConsumerGroupOffsetsAsync([i], new ListConsumerGroupOffsetsOptions
                {
                    RequestTimeout = OperationTimeout,
                    RequireStableOffsets = true
                }))
                {
                    foreach (TopicPartitionOffsetError offsetTopicPartition in offset.Partitions)
                    {
                        // Each returned partition is matched back to the caller's original query
                        // item; returned partitions with no matching item are dropped.
                        ConsumerGroupTopicPartition? reference = offsetQuery.FirstOrDefault(i =>
                            string.Equals(i.Group, offset.Group, StringComparison.OrdinalIgnoreCase)
                            && string.Equals(i.Topic, offsetTopicPartition.TopicPartition.Topic, StringComparison.OrdinalIgnoreCase)
                            && i.Partition == offsetTopicPartition.TopicPartition.Partition);

                        if (reference != null)
                        {
                            // An error or a special (non-numeric) offset is reported as a null
                            // offset.
                            if (offsetTopicPartition.Error.IsError || offsetTopicPartition.Offset.IsSpecial)
                            {
                                result.Add(new ConsumerGroupTopicPartitionResult(reference, null));
                            }
                            else
                            {
                                result.Add(new ConsumerGroupTopicPartitionResult(reference, offsetTopicPartition.Offset));
                            }
                        }
                    }
                }
            }

            return result;
        }

        public async Task DeleteTopic(IEnumerable<string> topics, TimeSpan? requestTimeout, TimeSpan? operationTimeout)
        {
            // A null timeout argument falls back to the shared `OperationTimeout`.
            var options = new DeleteTopicsOptions
            {
                OperationTimeout = operationTimeout ?? OperationTimeout,
                RequestTimeout = requestTimeout ?? OperationTimeout
            };

            try
            {
                await _adminClient.DeleteTopicsAsync(topics, options);
                // Logged only after deletion succeeded, with the names joined by spaces; failures
                // are logged and rethrown unchanged.
                Logger.Information("Deleted topic(s): {Name}", string.Join(" ", topics));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Kafka DeleteTopic");
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the shared admin client before the base class cleans up.
            _adminClient?.Dispose();
            base.Dispose(disposing);
        }
        #region Infrastructure types
        public record ConsumerGroupTopicPartition(string Group, string Topic, int Partition);
        /// <summary>
        /// `Offset` is null when the group has no usable committed offset for that partition.
        /// </summary>
        public record ConsumerGroupTopicPartitionResult(ConsumerGroupTopicPartition GroupTopicPartition, long? Offset);
        #endregion
    }
}
