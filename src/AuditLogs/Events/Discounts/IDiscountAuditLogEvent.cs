namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Discounts;

/// <summary>
/// Discount events carry the tenant and the discount name.
/// </summary>
public interface IDiscountAuditLogEvent : IAuditLogEvent
{
    Guid DiscountId { get; }
    Guid TenantId { get; }
    string Name { get; }
}
