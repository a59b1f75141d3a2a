/*
 * Same shape as IAggregateQuery, except that the list and suggestion queries also take an outlet
 * id; the base id lookups take no outlet.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Models.Queries;

namespace Weltetor.Wildcat.Shared.Models;

public interface IOutletAggregateQuery<TDto, TViewDto, TSlimDto> : IBaseQuery<TDto, TSlimDto> 
{
	Task<ListQueryResponse<TViewDto>> GetListByOutletIdAsync(Guid outletId, ListQuery listQuery, CancellationToken cancellationToken);
	Task<List<SuggestionQueryItem>> GetSuggestionsByOutletIdAsync(Guid outletId, SuggestionQuery suggestionQuery, CancellationToken cancellationToken);
}
