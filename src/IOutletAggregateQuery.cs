/*
 * Same list and suggestion queries as the aggregate contract, except that each one takes an outlet
 * id first as its scope.
 */
using System.Linq.Expressions;
using Weltetor.Wildcat.Shared.Models.Queries;

namespace Weltetor.Wildcat.Shared;

public interface IOutletAggregateQuery<TDto, TViewDto, TSlimDto> : IBaseQuery<TDto, TSlimDto>
{
    Task<ListQueryResponse<TViewDto>> GetListByOutletIdAsync(
        Guid outletId,
        ListQuery listQuery,
        CancellationToken cancellationToken);

    Task<List<SuggestionQueryItem>> GetSuggestionsByOutletIdAsync(
        Guid outletId,
        SuggestionQuery suggestionQuery,
        CancellationToken cancellationToken);
}
