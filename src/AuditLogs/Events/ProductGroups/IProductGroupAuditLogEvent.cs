namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

/// <summary>
/// Product group events carry the tenant.
/// </summary>
public interface IProductGroupAuditLogEvent : IAuditLogEvent
{
    Guid ProductGroupId { get; }
    Guid TenantId { get; }
}
