/*
 * Sends one SMS over gRPC. The arguments become a SendSmsCommand, an ISmsService proxy is created
 * on the channel held by BaseClient, and the call runs inside ExecuteWithErrorHandlingAsync. Its
 * call context comes from GetCallContext, using the correlation id provider, the client's fixed
 * timeout and the caller's token.
 */
using Microsoft.Extensions.Options;
using Serilog;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms.V0.Commands.Send;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms;

public class SmsClient : BaseClient, ISmsClient
{
    private readonly TimeSpan _timeout;

    public SmsClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // TimeOut counts seconds, so a configured 30 gives every SMS call a 30-second deadline.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task<SendSmsCommandResponse> SendSmsAsync(Guid outletId, NotificationAggregateTypes aggregateType, Guid? aggregateId, Guid? customerId, TelephoneNumber telephoneNumber, string messageBody, string senderName, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The command is built first, so a null number, body or sender throws
        // ArgumentNullException before any proxy or network work starts.
        var command = new SendSmsCommand(outletId, aggregateType, aggregateId, customerId, telephoneNumber, messageBody, senderName);
        var smsService = _grpcChannel.CreateGrpcService<ISmsService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await smsService.SendSmsAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }
}
