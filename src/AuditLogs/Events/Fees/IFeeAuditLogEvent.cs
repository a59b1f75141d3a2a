namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Fees;

/// <summary>
/// Fee events carry the tenant and the fee name.
/// </summary>
public interface IFeeAuditLogEvent : IAuditLogEvent
{
    Guid FeeId { get; }
    Guid TenantId { get; }
    string Name { get; }
}
