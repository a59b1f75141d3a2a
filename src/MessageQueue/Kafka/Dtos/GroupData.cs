/*
 * Copies one consumer group listing from the Kafka admin API into an IGroupData.
 */
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class GroupData : IGroupData
    {
        internal GroupData(ConsumerGroupListing data)
        {
            this.Group = data.GroupId;
            // State and Type keep the int values of their library enums, so callers compare
            // numbers, not enum members.
            this.State = (int)data.State;
            this.IsSimple = data.IsSimpleConsumerGroup;
            this.Type = (int)data.Type;
        }

        public string Group { get; }

        public int State { get; }

        public bool IsSimple { get; }

        public int Type { get; }
    }
}
