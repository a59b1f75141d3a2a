/*
 * Archive repository for API tokens that looks a token up by its id or by its access token; either
 * lookup may return null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;

namespace Weltetor.Wildcat.Shared.Models.ApiTokens;

public interface IApiTokenArchiveRepository : IArchiveRepository<ApiTokenDto>
{
    Task<ApiTokenDto?> GetByIdAsync(Guid id, CancellationToken cancellationToken);
    Task<ApiTokenDto?> GetByAccessTokenAsync(Guid accessToken, CancellationToken cancellationToken);
}
