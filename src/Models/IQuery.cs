namespace Weltetor.Wildcat.Shared.Models;

/// <summary>
/// Marks a query.
/// </summary>
public interface IQuery
{
}
