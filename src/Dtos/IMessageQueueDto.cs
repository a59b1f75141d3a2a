namespace Weltetor.Wildcat.Shared.Dtos;

/// <summary>
/// <see cref="IDto" /> transported in a message queue envelope, versioned like every <see cref="IVersionableDto" />.
/// </summary>
public interface IMessageQueueDto : IVersionableDto
{
}
