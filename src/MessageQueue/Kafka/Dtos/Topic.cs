/*
 * Maps topic metadata or a topic description into an `ITopic` with its partitions converted to
 * `Partition` DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using Confluent.Kafka;
using Confluent.Kafka.Admin;


namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class Topic : ITopic
    {
        internal Topic(TopicMetadata topic)
        {
            Name = topic.Topic;
            Partitions = topic.Partitions.Select(i => new Partition(i)).ToList();
            // From metadata, any non-null error is kept.
            Error = topic.Error == null ? null : new Error(topic.Error);
        }

        internal Topic(TopicDescription topic)
        {
            Name = topic.Name;
            Partitions = topic.Partitions.Select(i => new Partition(i)).ToList();
            // From a description, an error is kept only if it is a real error, so non-error codes
            // become null.
            Error = topic.Error == null || !topic.Error.IsError ? null : new Error(topic.Error);
        }

        public string Name { get; }
        public IReadOnlyCollection<IPartition> Partitions { get; }
        public IError? Error { get; }
    }
}
