namespace Weltetor.Wildcat.Shared.Dtos;

/// <summary>
/// Marks a data transfer object.
/// </summary>
public interface IDto
{
}
