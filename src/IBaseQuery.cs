/*
 * Read-side contract shared by the aggregate queries: full details or a slim DTO by id, and
 * existence checks for one id or for any record.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Models.Queries;

namespace Weltetor.Wildcat.Shared;

public interface IBaseQuery<TDto, TSlimDto> : IQuery
{
    Task<TDto> GetDetailsByIdAsync(Guid id, CancellationToken cancellationToken);

    Task<TSlimDto> GetByIdAsync(Guid id, CancellationToken cancellationToken);

    Task<bool> AnyAsync(Guid id, CancellationToken cancellationToken);

    Task<bool> AnyAsync(CancellationToken cancellationToken);
}
