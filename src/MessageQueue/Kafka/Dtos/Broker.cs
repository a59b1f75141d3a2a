/*
 * Copies a Confluent.Kafka broker's id, host and port into an immutable object exposed through
 * IBroker.
 */
using Confluent.Kafka;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class Broker : IBroker
    {
        public Broker(BrokerMetadata broker)
        {
            BrokerId = broker.BrokerId;
            Host = broker.Host;
            Port = broker.Port;
        }

        public int BrokerId { get; }

        public string Host { get; }

        public int Port { get; }
    }
}
