/*
 * Model set that registers itself through a model register and exposes a Skip flag.
 */
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;

namespace Weltetor.Wildcat.Shared.MongoDb;

public interface IMongoDbModels
{
	bool Skip { get; }
	Task RegisterModels(IMongoDbModelRegister mongoDbModelRegister, CancellationToken cancellationToken);
}
