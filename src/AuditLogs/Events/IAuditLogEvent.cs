/*
 * Makes every audit log event a MediatR notification, a queue message and versionable, and gives
 * it metadata.
 */
using Weltetor.Wildcat.Shared.Dtos;
using MediatR;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events;

public interface IAuditLogEvent : INotification, IMessageQueueDto, IVersionableDto
{
    ValueObjects.AuditLogMetadata AuditLogMetadata { get; }
}
