/*
 * Obsolete query offering the same id and access-token lookups as IApiTokenArchiveRepository,
 * which the attribute points callers to.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Models.ApiTokens;

[Obsolete("Use IApiTokenArchiveRepository instead")]
public interface IApiTokenQuery : IQuery
{
    Task<ApiTokenDto?> GetByIdAsync(Guid id, CancellationToken cancellationToken);
    Task<ApiTokenDto?> GetByAccessTokenAsync(Guid accessToken, CancellationToken cancellationToken);
}
