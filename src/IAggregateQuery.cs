/*
 * Adds a paged list of view DTOs and suggestion lookups to the base query contract. Neither call
 * takes a tenant or outlet id.
 */
using System.Linq.Expressions;
using Weltetor.Wildcat.Shared.Models.Queries;

namespace Weltetor.Wildcat.Shared;

public interface IAggregateQuery<TDto, TViewDto, TSlimDto> : IBaseQuery<TDto, TSlimDto>
{
    Task<ListQueryResponse<TViewDto>> GetListAsync(
        ListQuery listQuery,
        CancellationToken cancellationToken);

    Task<List<SuggestionQueryItem>> GetSuggestionsAsync(
        SuggestionQuery suggestionQuery,
        CancellationToken cancellationToken);
}
