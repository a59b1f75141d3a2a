/*
 * Tells middleware whether to rethrow, whether to handle, and which status code applies.
 */
using System;

namespace Weltetor.Wildcat.Shared.Middlewares.Interfaces;

public interface IMiddlewareExceptionHandler
{
	bool ShouldThrowOnReadRequestBodyException(Exception ex);

	bool IsHandleable(Exception ex);
	int? GetStatusCode(Exception ex);
}
