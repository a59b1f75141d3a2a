/*
 * Consumes MongoDB change objects read from a channel, handling each one, and exposes
 * MaxConsumerTasks.
 */
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbChangeConsumerService
{
	int MaxConsumerTasks { get; }
	void StartConsumer(ChannelReader<IMongoDbChangeObject> channelReader, CancellationToken cancellationToken);
	Task Handle(IMongoDbChangeObject mongoDBChangeObject, CancellationToken cancellationToken);
}
