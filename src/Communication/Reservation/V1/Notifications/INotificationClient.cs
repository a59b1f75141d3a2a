/*
 * Declares the caller-side query for payment reminder eligibility. It takes the query, an
 * IXCorrelationIdProvider and a cancellation token, and returns the eligibility response.
 */
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications
{
    public interface INotificationClient
    {
        Task<PaymentReminderEligibilityQueryResponse> GetPaymentReminderEligibilityAsync(
            PaymentReminderEligibilityQuery query,
            IXCorrelationIdProvider correlationIdProvider,
            CancellationToken cancellationToken
        );
    }
}
