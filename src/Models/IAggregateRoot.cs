namespace Weltetor.Wildcat.Shared.Models;

/// <summary>
/// Marks the root entity of an aggregate.
/// </summary>
public interface IAggregateRoot
{
}
