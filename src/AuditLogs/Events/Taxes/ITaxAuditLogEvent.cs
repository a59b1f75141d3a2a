namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;

/// <summary>
/// Tax events carry the tenant.
/// </summary>
public interface ITaxAuditLogEvent : IAuditLogEvent
{
    Guid TaxId { get; }
    Guid TenantId { get; }
}
