/*
 * Holds a topic name and its assigned partitions as plain int numbers taken from Confluent.Kafka
 * Partition values.
 */
using Confluent.Kafka;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class AssignedTopic : IAssignedTopic
    {
        internal AssignedTopic(string name, IEnumerable<Confluent.Kafka.Partition> partitions) 
        {
            Name = name;
            // The list is built once here, so the input sequence is enumerated only at
            // construction.
            Partitions = partitions.Select(i => i.Value).ToList();
        }

        public string Name { get; }

        public IReadOnlyCollection<int> Partitions { get; }
    }
}
