/*
 * Gives the shape of cash box status events. The user id is the only optional identifier.
 */
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients;

public interface ICashboxStatusAuditLogEvent : IAuditLogEvent
{
    Guid OutletId { get; }
    Guid ClientId { get; }
    string ClientName { get; }
    Guid? TenantUserId { get; }
    DateTime Timestamp { get; }
}
