/*
 * Client-side abstraction for sending one SMS on behalf of an outlet, tied to an aggregate of a
 * given type.
 */
using Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms.V0.Commands.Send;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.ValueObjects;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms;

public interface ISmsClient
{
    /// <summary>
    /// aggregateId and customerId are nullable, while the number uses the TelephoneNumber value
    /// type rather than a string.
    /// </summary>
    Task<SendSmsCommandResponse>
        SendSmsAsync(Guid outletId, NotificationAggregateTypes aggregateType, Guid? aggregateId, Guid? customerId
            , TelephoneNumber telephoneNumber, string messageBody, string senderName, IXCorrelationIdProvider correlationIdProvider
            , CancellationToken cancellationToken);
}
