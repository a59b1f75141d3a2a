/*
 * MediatR pipeline step that, during an HTTP request, lets the handled-exception mapper turn a
 * handler's exception into a response of the expected type instead of throwing it. Outside a
 * request, or when the mapper declines, the original exception is rethrown with its stack.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
namespace Weltetor.Wildcat.Shared.Mediator;

public sealed class ConvertHandledExceptionsToBaseResponseBehavior<TRequest, TResponse> : 
  IPipelineBehavior<TRequest, TResponse>
  where TResponse : class
{
  private readonly IHttpContextAccessor _httpContextAccessor;
  private readonly IHandledExceptionMapper _mapper;

  public ConvertHandledExceptionsToBaseResponseBehavior(
    IHttpContextAccessor httpContextAccessor,
    IHandledExceptionMapper mapper)
  {
    this._httpContextAccessor = httpContextAccessor;
    this._mapper = mapper;
  }

  public async Task<TResponse> Handle(
    TRequest request,
    RequestHandlerDelegate<TResponse> next,
    CancellationToken cancellationToken)
  {
    try
    {
      return await next(CancellationToken.None);
    }
    catch (Exception ex)
    {
      // Without an HttpContext, no mapping is attempted at all.
      if (this._httpContextAccessor.HttpContext == (HttpContext?) null)
        throw;
      object? result;
      if (this._mapper.TryMap(ex, typeof (TResponse), out result))
        return (TResponse) result!;
      throw;
    }
  }
}
