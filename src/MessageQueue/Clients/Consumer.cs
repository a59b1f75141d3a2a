/*
 * Adapts the Kafka consumer to the envelope-based consumer interface. Topic names passed to
 * SetSubscription and SetAssign get the configured prefix added, and revocation events are raised
 * with it stripped. Consume turns valid messages into envelopes and skips the rest. Commit
 * forwards offsets only when auto-commit is off and the message's topic is still subscribed or
 * assigned.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Kafka;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

#nullable disable
namespace Weltetor.Wildcat.Shared.MessageQueue.Clients;

public class Consumer : IConsumer, IDisposable, IPartitionRevocationSource
{
  private readonly Kafka.Clients.Consumer _consumer;
  private readonly KafkaClientSettings _kafkaClientSettings;

  public Consumer(ILogger logger, IOptions<KafkaClientSettings> kafkaClientSettings)
    : this(logger, kafkaClientSettings.Value)
  {
  }

  public Consumer(ILogger logger, KafkaClientSettings kafkaClientSettings)
    : this(logger, kafkaClientSettings, false)
  {
  }

  public Consumer(ILogger logger, KafkaClientSettings kafkaClientSettings, bool storeOffsets)
  {
    this._consumer = new Kafka.Clients.Consumer(kafkaClientSettings, logger, storeOffsets);
    this._kafkaClientSettings = kafkaClientSettings;
    this._consumer.PartitionRevoked += (topic, partition) =>
    {
      string topicPrefix = this._kafkaClientSettings.TopicPrefix;
      // Example: prefix "dev-" turns "dev-orders" into "orders", and a topic without the prefix is
      // passed on unchanged.
      string unprefixedTopic = !string.IsNullOrEmpty(topicPrefix) && topic.StartsWith(topicPrefix, StringComparison.Ordinal) ? topic.Substring(topicPrefix.Length) : topic;
      // Copying the handler to a local before the null check means an unsubscribe between the
      // check and the call cannot cause a null invocation.
      Action<string, int> partitionRevoked = this.PartitionRevoked;
      if (partitionRevoked == null)
        return;
      partitionRevoked(unprefixedTopic, partition);
    };
  }

  public event Action<string, int> PartitionRevoked;

  public Guid Id => this._consumer.ConsumerSessionId;

  public IEnvelope Consume(CancellationToken cancelationToken)
  {
    MessagePayload messagePayload = this._consumer.Consume(cancelationToken);
    // A message counts as valid only when it has a non-empty header set containing EventName and a
    // non-empty key. A null payload also lands here.
    if (messagePayload?.Headers == null || messagePayload.Headers.Count == 0 || !messagePayload.Headers.ContainsKey("EventName") || string.IsNullOrEmpty(messagePayload.Key))
    {
      // Skipped messages that have metadata are committed here unless the inner consumer stores
      // offsets itself, since no caller ever receives them to commit.
      if (messagePayload?.Metadata != null && !this._consumer.StoresOffsets)
      {
        this._consumer.Commit(messagePayload.Metadata);
      }
      return null;
    }
    return new Envelope(this._kafkaClientSettings.TopicPrefix, messagePayload);
  }

  public void SetSubscription(IEnumerable<string> topics)
  {
    this._consumer.Subscribe(topics.Select(i =>
    {
      string subscription = i;
      // Example: prefix "dev-" with topic "orders" subscribes to "dev-orders".
      if (!string.IsNullOrEmpty(this._kafkaClientSettings.TopicPrefix))
        subscription = this._kafkaClientSettings.TopicPrefix + subscription;
      return subscription;
    }).ToList());
  }

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  public void SetAssign(IReadOnlyCollection<AssignPartition> partitions)
  {
    List<ITopicPartitionOffset> list = partitions.Select(i =>
    {
      string topic = i.Topic;
      if (!string.IsNullOrEmpty(this._kafkaClientSettings.TopicPrefix))
        topic = this._kafkaClientSettings.TopicPrefix + topic;
      // None seeks to the given Position. Beginning and End use the low or high offset from
      // GetOffsets, waiting up to the configured Timeout or 20 seconds. Any other type resumes
      // from the stored offset.
      if (i.AssignType == AssignPositionType.None)
        return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, i.Position, SpecialOffset.None);
      if (i.AssignType == AssignPositionType.Beginning)
      {
        return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, this._consumer.GetOffsets(topic, i.Partition, this._kafkaClientSettings.Timeout ?? TimeSpan.FromSeconds(20.0)).Low, SpecialOffset.None);
      }
      if (i.AssignType != AssignPositionType.End)
        return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, 0L, SpecialOffset.Stored);
      (long start, long end) = this._consumer.GetOffsets(topic, i.Partition, this._kafkaClientSettings.Timeout ?? TimeSpan.FromSeconds(20.0));
      return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, end, SpecialOffset.None);
    }).Cast<ITopicPartitionOffset>().ToList();
    this._consumer.SetAssignment(list);
  }

  public void Commit(IEnvelope envelope)
  {
    // With auto-commit on, explicit commits are skipped entirely, and a null envelope is ignored
    // in the same way.
    if (envelope == null || this._kafkaClientSettings.EnableAutoCommit)
      return;
    MessagePayloadMeta metadata = envelope.GetPayload()?.Metadata;
    if (metadata == null)
      return;
    // Only messages from a currently subscribed or assigned topic are committed; after a
    // revocation or resubscription, stale envelopes are dropped silently.
    IEnumerable<string> subscribedTopics = this._consumer.SubscribedTopics;
    bool isCurrentTopic;
    if (subscribedTopics == null)
    {
      isCurrentTopic = false;
    }
    else
    {
      isCurrentTopic = subscribedTopics.Any(i => i == metadata.Topic);
    }
    // A topic in the current assignment also qualifies, so partitions set through SetAssign can be
    // committed even when they are not among the subscriptions.
    isCurrentTopic = isCurrentTopic || this._consumer.GetCurrentAssignment().Any(i => i.Name == metadata.Topic);
    if (!isCurrentTopic)
      return;
    this._consumer.Commit(metadata, this._kafkaClientSettings.IsOrderedTopic(envelope.Topic));
  }

  protected virtual void Dispose(bool disposing)
  {
    if (!disposing)
      return;
    this._consumer?.Dispose();
  }
}
