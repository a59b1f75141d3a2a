namespace Weltetor.Wildcat.Shared.Services;

/// <summary>
/// Holds the correlation id of the current scope; register it scoped.
/// </summary>
public class XCorrelationIdProvider : IXCorrelationIdProvider
{
    public Guid? CorrelationId { get; private set; }

    public void SetCorrelationId(Guid xCorr) => CorrelationId = xCorr;
}
