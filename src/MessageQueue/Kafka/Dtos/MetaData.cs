/*
 * Builds an IMetaData either from full cluster metadata, wrapping each broker and topic, or from a
 * topic list alone.
 */
using Confluent.Kafka;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class MetaData : IMetaData
    {
        internal MetaData(Metadata metadata)
        {
            Brokers = metadata.Brokers.Select(i => new Broker(i)).ToList();
            OriginalBrokerId = metadata.OriginatingBrokerId;
            OriginalBrokerName = metadata.OriginatingBrokerName;
            Topics = metadata.Topics.Select(i => new Topic(i)).ToList();
        }
        /// <summary>
        /// Topic-only form: the list is copied, there are no brokers, the originating broker id is
        /// -1 and its name is null.
        /// </summary>
        internal MetaData(IReadOnlyCollection<Topic> topics)
        {
            Brokers = new List<IBroker>(0);
            OriginalBrokerId = -1;
            OriginalBrokerName = null;
            Topics = topics.ToList();
        }

        public int OriginalBrokerId { get; }

        public string OriginalBrokerName { get; }

        public IReadOnlyCollection<IBroker> Brokers { get; }

        public IReadOnlyCollection<ITopic> Topics { get; }
    }
}
