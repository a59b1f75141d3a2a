/*
 * Message-queue DTO that can report its highest Version.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageQueueEvent : IMessageQueueDto
{
    Version GetHighestVersion();
}
