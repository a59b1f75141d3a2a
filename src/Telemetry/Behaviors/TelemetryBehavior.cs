using System.Threading;
using System.Threading.Tasks;
using MediatR;
using System.Diagnostics;

namespace Weltetor.Wildcat.Shared.Telemetry.Behaviors;

/// <summary>
/// MediatR pipeline behaviour that wraps every request in a dedicated <c>Internal</c> span so that
/// MediatR-level work that does not itself cross a process boundary still appears in the trace.
/// </summary>
/// <typeparam name="TRequest">The request type.</typeparam>
/// <typeparam name="TResponse">The response type.</typeparam>
public sealed class TelemetryBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
{
    /// <summary>
    /// Cached activity name: the request type name, which is stable for a given generic closed type.
    /// </summary>
    private static readonly string _activityName = typeof(TRequest).Name;

    /// <inheritdoc />
    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        if (next == null)
        {
            throw new ArgumentNullException(nameof(next));
        }

        using Activity activity = WildcatTelemetry.Source.StartActivity(_activityName, ActivityKind.Internal);

        // StartActivity returns null when nothing listens or the sampler drops the span, so this
        // path must still run the handler.
        if (activity == null)
        {
            // No listener: invoke the next handler directly with no span overhead.
            return await next().ConfigureAwait(false);
        }

        try
        {
            return await next().ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            // Only the message is set as description; the full exception with its stack is
            // recorded as an event on the next line.
            activity.SetStatus(ActivityStatusCode.Error, exception.Message);
            activity.AddException(exception);
            // A bare throw keeps the original stack trace for callers above the pipeline.
            throw;
        }
    }
}
