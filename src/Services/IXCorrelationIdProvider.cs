/*
 * Exposes an optional correlation id and a setter that assigns one.
 */
namespace Weltetor.Wildcat.Shared.Services;

public interface IXCorrelationIdProvider
{
    public Guid? CorrelationId { get; }

    public void SetCorrelationId(Guid xCorr);
}
