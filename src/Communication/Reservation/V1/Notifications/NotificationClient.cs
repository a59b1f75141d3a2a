/*
 * Asks the reservation notification gRPC service whether a payment reminder may be sent. The
 * single method uses the same pattern as the check client: an INotificationService proxy over the
 * BaseClient channel, the call wrapped by ExecuteWithErrorHandlingAsync, and a per-call context
 * from GetCallContext. ClientOptions here resolves to the reservation options type in the
 * enclosing namespace.
 */
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;
using Weltetor.Wildcat.Shared.Services;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications;

public sealed class NotificationClient(IOptions<ClientOptions> options, ILogger logger)
    : BaseClient(options, logger), INotificationClient
{
    /// <summary>
    /// With a TimeOut of 10, each eligibility query is given a 10-second span.
    /// </summary>
    private readonly TimeSpan _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);

    public async Task<PaymentReminderEligibilityQueryResponse> GetPaymentReminderEligibilityAsync(
        PaymentReminderEligibilityQuery query,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var notificationService = GrpcClientFactory.CreateGrpcService<INotificationService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await notificationService.GetPaymentReminderEligibilityAsync(
                query,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }
}
