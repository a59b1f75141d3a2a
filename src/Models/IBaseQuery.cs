/*
 * Base id lookups: full details as TDto, the slim form as TSlimDto, and existence checks either
 * for one id or without an id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Models;

public interface IBaseQuery<TDto, TSlimDto> : IQuery
{
	Task<TDto?> GetDetailsByIdAsync(Guid id, CancellationToken cancellationToken);
	Task<TSlimDto?> GetByIdAsync(Guid id, CancellationToken cancellationToken);
	
	Task<bool> AnyAsync(Guid id, CancellationToken cancellationToken);
	Task<bool> AnyAsync(CancellationToken cancellationToken);
}
