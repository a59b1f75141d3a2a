/*
 * Registers archive model types as collections and DTO types as views, and lists registered types.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Dtos;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbModelRegister
{
	/// <summary>
	/// readOnly and skipCollectionValidation are chosen per archive model, and each register call
	/// returns a bool.
	/// </summary>
	Task<bool> RegisterLibraryModelAsync<T>(bool readOnly, bool skipCollectionValidation, CancellationToken cancellationToken)
		where T: IArchiveModel;

	Task<bool> RegisterViewModelAsync<T>(CancellationToken cancellationToken) where T : IDto;
	/// <summary>
	/// The projection may be null; the other overload takes no projection.
	/// </summary>
	Task<bool> RegisterViewModelAsync<T>(ProjectionDefinition<T>? projectionDefinition, CancellationToken cancellationToken) where T : IDto;

	IEnumerable<MongoDbTypeRegistration> GetRegisteredTypes();
}
