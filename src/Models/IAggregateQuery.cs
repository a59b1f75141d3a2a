/*
 * Adds paged list and suggestion queries to the base id lookups, with list rows typed as the view
 * DTO rather than the detail DTO.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Models.Queries;

namespace Weltetor.Wildcat.Shared.Models;

public interface IAggregateQuery<TDto, TViewDto, TSlimDto> : IBaseQuery<TDto, TSlimDto> 
{
	Task<ListQueryResponse<TViewDto>> GetListAsync(ListQuery listQuery, CancellationToken cancellationToken);
	Task<List<SuggestionQueryItem>> GetSuggestionsAsync(SuggestionQuery suggestionQuery, CancellationToken cancellationToken);
}
