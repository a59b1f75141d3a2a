using System;
using System.Linq;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Exceptions;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Extension methods for the Exception class.
/// </summary>
public static class ExceptionExtensions
{
    /// <summary>
    /// Retrieves the relevant exception from an AggregateException, prioritizing exceptions in the following order: Cancelled exceptions, CustomException exceptions, and the first exception in the collection.
    /// </summary>
    /// <param name="exception">The exception to analyze.</param>
    /// <returns>The relevant exception.</returns>
    public static Exception GetRelevantException(this Exception exception)
    {
        // Non-aggregate exceptions are returned as they are, so callers can pass any exception.
        if (exception is not AggregateException aggregateException)
        {
            return exception;
        }

        // A lone inner exception is unwrapped directly; an empty aggregate would fail on the final
        // index access.
        if (aggregateException.InnerExceptions.Count == 1)
        {
            return aggregateException.InnerExceptions[0];
        }
        // Prioritize exceptions, specifically for cancelled (timeout/cancel) exceptions
        var exceptionToUse = aggregateException.InnerExceptions.FirstOrDefault(i => i.IsCancel());
        if (exceptionToUse != null)
        {
            return exceptionToUse;
        }
        // Then Custom Exceptions
        exceptionToUse = aggregateException.InnerExceptions.FirstOrDefault(i => i is CustomException);

        if (exceptionToUse != null)
        {
            return exceptionToUse;
        }

        return aggregateException.InnerExceptions[0];
    }

    /// <summary>
    /// Determines whether the specified exception is a cancellation exception.
    /// </summary>
    /// <param name="ex">The exception to check.</param>
    /// <returns><c>true</c> if the exception is a cancellation exception; otherwise, <c>false</c>.</returns>
    public static bool IsCancel(this Exception ex) => ex is TaskCanceledException or OperationCanceledException;
    /// <summary>
    /// Finds the first exception in the exception hierarchy that is a cancellation exception.
    /// </summary>
    /// <param name="ex">The exception to search for a cancellation exception.</param>
    /// <returns>The first cancellation exception found, or null if no cancellation exception is found.</returns>
    public static Exception? FindCancellation(this Exception? ex)
    {
        // The recursion ends at null, so a chain with no cancellation returns null.
        if (ex == null)
        {
            return null;
        }

        if (IsCancel(ex))
        {
            return ex;
        }

        // Only the inner list of an aggregate is searched, depth first, and the first match in
        // list order wins.
        if (ex is AggregateException ae)
        {
            foreach (var inner in ae.InnerExceptions)
            {
                var found = inner.FindCancellation();
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        return ex.InnerException.FindCancellation();
    }
}
