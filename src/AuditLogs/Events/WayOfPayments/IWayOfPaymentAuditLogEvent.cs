/*
 * Payment method events carry the way-of-payment id, tenant id, method name and the
 * PaymentMethodTypes value.
 */
using Weltetor.Wildcat.Shared.Enums;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.WayOfPayments;

public interface IWayOfPaymentAuditLogEvent : IAuditLogEvent
{
    Guid WayOfPaymentId { get; }
    Guid TenantId { get; }
    string PaymentMethodName { get; }
    PaymentMethodTypes PaymentMethodType { get; }
}
