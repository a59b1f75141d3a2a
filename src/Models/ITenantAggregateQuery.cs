using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Models.Queries;

namespace Weltetor.Wildcat.Shared.Models;

/// <summary>
/// Same shape as IAggregateQuery, except that the list and suggestion queries also take a tenant
/// id; the base id lookups take no tenant.
/// </summary>
public interface ITenantAggregateQuery<TDto, TViewDto, TSlimDto> : IBaseQuery<TDto, TSlimDto>
{
	Task<ListQueryResponse<TViewDto>> GetListByTenantIdAsync(Guid tenantId, ListQuery listQuery, CancellationToken cancellationToken);
	Task<List<SuggestionQueryItem>> GetSuggestionsByTenantIdAsync(Guid tenantId, SuggestionQuery suggestionQuery, CancellationToken cancellationToken);
}
