/*
 * Query that holds a settable reference to an IQuery stored as Self.
 */
namespace Weltetor.Wildcat.Shared.Models;

public interface ISelfReferenceQuery
{
    IQuery Self { get; set; }
}
