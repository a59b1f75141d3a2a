/*
 * Same list and suggestion queries as the aggregate contract, except that each one takes a tenant
 * id first as its scope.
 */
using System.Linq.Expressions;
using Weltetor.Wildcat.Shared.Models.Queries;

namespace Weltetor.Wildcat.Shared;

public interface ITenantAggregateQuery<TDto, TViewDto, TSlimDto> : IBaseQuery<TDto, TSlimDto>
{
    Task<ListQueryResponse<TViewDto>> GetListByTenantIdAsync(
        Guid tenantId,
        ListQuery listQuery,
        CancellationToken cancellationToken);

    Task<List<SuggestionQueryItem>> GetSuggestionsByTenantIdAsync(
        Guid tenantId,
        SuggestionQuery suggestionQuery,
        CancellationToken cancellationToken);
}
