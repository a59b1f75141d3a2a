/*
 * Covariant contract for objects that build a message-queue DTO of type T.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageQueueDtoable<out T> where T : IMessageQueueDto
{
    T CreateMessageQueueDto();
}
