namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Outlets;

/// <summary>
/// Outlet events carry the tenant.
/// </summary>
public interface IOutletAuditLogEvent : IAuditLogEvent
{
    Guid OutletId { get; }
    Guid TenantId { get; }
}
