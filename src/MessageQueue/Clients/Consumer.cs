using Weltetor.Wildcat.Shared.MessageQueue.Kafka;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

#nullable disable
namespace Weltetor.Wildcat.Shared.MessageQueue.Clients;

/// <summary>
/// Wraps the lower-level consumer so callers see topic names without the configured prefix;
/// subscriptions and assignments add the prefix, events and envelopes strip it.
/// </summary>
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
    this._consumer = new Kafka.Clients.Consumer((IKafkaClientSettings) kafkaClientSettings, logger, storeOffsets);
    this._kafkaClientSettings = kafkaClientSettings;
    // Revoked topics arrive with the prefix; it is stripped only when the topic actually starts
    // with it, e.g. prefix "dev-" turns "dev-orders" into "orders".
    this._consumer.PartitionRevoked += (Action<string, int>) ((topic, partition) =>
    {
      string topicPrefix = this._kafkaClientSettings.TopicPrefix;
      string topic1 = !string.IsNullOrEmpty(topicPrefix) && topic.StartsWith(topicPrefix, StringComparison.Ordinal) ? topic.Substring(topicPrefix.Length) : topic;
      Action<string, int> partitionRevoked = this.PartitionRevoked;
      if (partitionRevoked == null)
        return;
      partitionRevoked(topic1, partition);
    });
  }

  public event Action<string, int> PartitionRevoked;

  public Guid Id => this._consumer.ConsumerSessionId;

  /// <summary>
  /// Returns null for a missing message or one lacking headers, an "EventName" header or a key, so
  /// callers must handle null as "nothing to process".
  /// </summary>
  public IEnvelope Consume(CancellationToken cancelationToken)
  {
    MessagePayload messagePayload = this._consumer.Consume(cancelationToken);
    if (messagePayload?.Headers == null || messagePayload.Headers.Count == 0 || !messagePayload.Headers.ContainsKey("EventName") || string.IsNullOrEmpty(messagePayload.Key))
    {
      // Rejected messages are committed when offsets are not stored, so the consumer does not see
      // them again after a restart.
      if (messagePayload?.Metadata != null && !this._consumer.StoresOffsets)
      {
        Kafka.Clients.Consumer consumer = this._consumer;
        MessagePayloadMeta metadata = messagePayload.Metadata;
        consumer.Commit(metadata);
      }
      return (IEnvelope) null;
    }
    string topicPrefix = this._kafkaClientSettings.TopicPrefix;
    MessagePayload payload = messagePayload;
    return (IEnvelope) new Envelope(topicPrefix, payload);
  }

  public void SetSubscription(IEnumerable<string> topics)
  {
    this._consumer.Subscribe(topics.Select<string, string>((Func<string, string>) (i =>
    {
      string subscription = i;
      if (!string.IsNullOrEmpty(this._kafkaClientSettings.TopicPrefix))
        subscription = this._kafkaClientSettings.TopicPrefix + subscription;
      return subscription;
    })).ToList<string>());
  }

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize((object) this);
  }

  /// <summary>
  /// Each entry is mapped to a concrete offset: Position uses the given value, Beginning and End
  /// query the broker's offset range, and any other type falls back to the stored offset.
  /// </summary>
  public void SetAssign(IReadOnlyCollection<AssignPartition> partitions)
  {
    List<ITopicPartitionOffset> list = partitions.Select<AssignPartition, Kafka.Dtos.TopicPartitionOffset>((Func<AssignPartition, Kafka.Dtos.TopicPartitionOffset>) (i =>
    {
      string topic = i.Topic;
      if (!string.IsNullOrEmpty(this._kafkaClientSettings.TopicPrefix))
        topic = this._kafkaClientSettings.TopicPrefix + topic;
      TimeSpan timeSpan;
      if (i.AssignType == AssignPositionType.None)
        return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, i.Position, SpecialOffset.None);
      if (i.AssignType == AssignPositionType.Beginning)
      {
        Kafka.Clients.Consumer consumer = this._consumer;
        string topic1 = topic;
        int partition = i.Partition;
        // The offset lookup waits 20 seconds when no timeout is configured.
        TimeSpan? timeout = this._kafkaClientSettings.Timeout;
        timeSpan = timeout ?? TimeSpan.FromSeconds(20.0);
        return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, consumer.GetOffsets(topic1, partition, timeSpan).Low, SpecialOffset.None);
      }
      if (i.AssignType != AssignPositionType.End)
        return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, 0L, SpecialOffset.Stored);
      Kafka.Clients.Consumer consumer1 = this._consumer;
      string topic2 = topic;
      int partition1 = i.Partition;
      TimeSpan? timeout1 = this._kafkaClientSettings.Timeout;
      timeSpan = timeout1 ?? TimeSpan.FromSeconds(20.0);
      (long start, long end) = consumer1.GetOffsets(topic2, partition1, timeSpan);
      return new Kafka.Dtos.TopicPartitionOffset(topic, i.Partition, end, SpecialOffset.None);
    })).Cast<ITopicPartitionOffset>().ToList<ITopicPartitionOffset>();
    this._consumer.SetAssignment((IReadOnlyCollection<ITopicPartitionOffset>) list);
  }

  public void Commit(IEnvelope envelope)
  {
    // With auto-commit on, the client commits by itself, so a manual commit is skipped.
    if (envelope == null || this._kafkaClientSettings.EnableAutoCommit)
      return;
    MessagePayloadMeta metadata = envelope.GetPayload()?.Metadata;
    if (metadata == null)
      return;
    // Only messages from a currently subscribed or assigned topic are committed; after a
    // revocation or resubscription, stale envelopes are dropped silently.
    IEnumerable<string> subscribedTopics = this._consumer.SubscribedTopics;
    bool flag;
    if (subscribedTopics == null)
    {
      flag = false;
    }
    else
    {
      flag = subscribedTopics.Any<string>((Func<string, bool>) (i => i == metadata.Topic));
    }
    flag = flag || this._consumer.GetCurrentAssignment().Any<IAssignedTopic>((Func<IAssignedTopic, bool>) (i => i.Name == metadata.Topic));
    if (!flag)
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
