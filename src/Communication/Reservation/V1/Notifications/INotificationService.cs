/*
 * Exposes payment reminder eligibility as a gRPC code-first contract. It uses
 * INotificationClient's message types, with an optional CallContext in place of the correlation
 * provider and token.
 */
using System.Threading.Tasks;
using ProtoBuf.Grpc;
using ServiceContractAttribute = System.ServiceModel.ServiceContractAttribute;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;

namespace Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications
{
    [ServiceContract]
    public interface INotificationService
    {
        ValueTask<PaymentReminderEligibilityQueryResponse> GetPaymentReminderEligibilityAsync(
            PaymentReminderEligibilityQuery query,
            CallContext context = default
        );
    }
}
