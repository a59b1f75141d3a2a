/*
 * Exposes a settable IQuery reference named Self.
 */
namespace Weltetor.Wildcat.Shared;

public interface ISelfReferenceQuery
{
    public IQuery Self { get; set; }
}
