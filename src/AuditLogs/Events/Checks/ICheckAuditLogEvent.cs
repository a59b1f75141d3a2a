/*
 * Gives the common shape of check audit events: the check, outlet, user, sales location, items,
 * time and an incremental value. Only ClientId may be null.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

public interface ICheckAuditLogEvent : IAuditLogEvent
{
    Guid? ClientId { get; }
    Guid CheckId { get; }
    Guid OutletId { get; }
    Guid TenantUserId { get; }
    ValueObjects.SalesLocationInfoWithName SalesLocation { get; }
    List<CheckItem> Items { get; }
    DateTime Timestamp { get; }
    ValueObjects.Incremental Incremental { get; }
}
