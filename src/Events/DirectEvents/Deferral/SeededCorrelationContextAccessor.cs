using CorrelationId;
using CorrelationId.Abstractions;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
///     A <see cref="ICorrelationContextAccessor" /> which reports a seeded <see cref="CorrelationContext" />.
/// </summary>
/// <remarks>
///     Used by the deferred direct event dispatch worker, whose dispatch scope has no request and therefore no
///     correlation context middleware to install one.
/// </remarks>
public class SeededCorrelationContextAccessor : ICorrelationContextAccessor
{
    /// <summary>
    /// Holds a fixed context for the lifetime of the batch scope.
    /// </summary>
    public SeededCorrelationContextAccessor(CorrelationContext correlationContext)
    {
        CorrelationContext = correlationContext;
    }

    public CorrelationContext CorrelationContext { get; set; }
}
