/*
 * Sends gift card commands and queries to a remote gift card service over gRPC. Each public method
 * packs its arguments into one request object, builds an IGiftCardService proxy on the channel
 * held by BaseClient, and awaits the matching remote method inside ExecuteWithErrorHandlingAsync.
 * Every call builds its call context with GetCallContext from the caller's correlation id
 * provider, the timeout fixed at construction and the caller's cancellation token. The methods
 * store nothing between calls, and this class imposes no order on them.
 */
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.CreateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Refund;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UnPublish;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UpdateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UseGiftCard;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Validate;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.Detail;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.DetailByNumber;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.ValueObjects;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards;

/// <summary>
/// Only the per-call timeout lives here. The channel, GetCallContext and
/// ExecuteWithErrorHandlingAsync come from BaseClient.
/// </summary>
public class GiftCardClient : BaseClient, IGiftCardClient
{
    /// <summary>
    /// This timeout is passed to GetCallContext on every remote call. It is read once in the
    /// constructor, so every call made by one instance uses the same value.
    /// </summary>
    private readonly TimeSpan _timeout;

    public GiftCardClient(
        IOptions<ClientOptions> options,
        ILogger logger)
        : base(options, logger)
    {
        // TimeOut is counted in seconds. A setting of 30 gives a 30-second TimeSpan for each call,
        // and a setting of 0 gives TimeSpan.Zero.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    /// <summary>
    /// Asks the service to create a draft gift card for an outlet with the given number, number
    /// type and amount. Returns whatever ExecuteWithErrorHandlingAsync yields for the call.
    /// </summary>
    public async Task<CreateDraftGiftCardCommandResponse> CreateDraftAsync(
        Guid outletId,
        string giftCardNumber,
        CardNumberTypes giftCardNumberType,
        Money amount,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new CreateDraftGiftCardCommand(outletId, giftCardNumber, giftCardNumberType, amount);

        // A new proxy is built on each call over the shared channel. Only the remote call inside
        // the lambda runs within the wrapper, so anything thrown while building the command or the
        // proxy reaches the caller directly.
        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        // The lambda defers the remote call so that the wrapper decides when to run it.
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            // The call context carries the correlation id provider, the configured timeout and the
            // caller's token.
            return await giftCardService.CreateDraftGiftCardAsync(command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Follows the same flow as CreateDraftAsync, but the command also carries the id of the draft
    /// to change. The response wraps the resulting GiftCardModel.
    /// </summary>
    public async Task<UpdateDraftGiftCardCommandResponse> UpdateDraftAsync(
        Guid outletId,
        Guid giftCardId,
        string giftCardNumber,
        CardNumberTypes giftCardNumberType,
        Money amount,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new UpdateDraftGiftCardCommand(outletId, giftCardId, giftCardNumber, giftCardNumberType, amount);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.UpdateDraftGiftCardAsync(command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Fetches one gift card by id. Unlike the draft and payment methods, this call is scoped by
    /// tenant rather than by outlet.
    /// </summary>
    public async Task<DetailGiftCardQueryResponse> GetGiftCardByIdAsync(
        Guid tenantId,
        Guid giftCardId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new DetailGiftCardQuery(tenantId, giftCardId);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.GetGiftCardByIdAsync(query,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Fetches one gift card by its card number within a tenant. The remote method it calls is
    /// GetGiftCardDetailByNumberAsync.
    /// </summary>
    public async Task<DetailGiftCardByNumberQueryResponse> GetDetailByNumberAsync(
        Guid tenantId,
        string giftCardNumber,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new DetailGiftCardByNumberQuery(tenantId, giftCardNumber);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.GetGiftCardDetailByNumberAsync(query,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Asks the service whether refundAmount may be refunded to the card. The verdict comes back as
    /// a GiftCardRefundValidityModel holding IsValid and an error model.
    /// </summary>
    public async Task<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefundAsync(
        Guid tenantId,
        Guid giftCardId,
        Money refundAmount,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new ValidateGiftCardRefundCommand(tenantId, giftCardId, refundAmount);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.ValidateGiftCardRefundAsync(command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Pays with a gift card. The payment amount, the tenant user id, the order number, the card
    /// pin and the sold items all travel in one UseGiftCardCommand, and the response wraps a
    /// transaction id.
    /// </summary>
    public async Task<UseGiftCardCommandResponse> UseGiftCardAsync(
        Guid outletId,
        Guid giftCardId,
        Money payment,
        Guid tenantUserId,
        long orderNumber,
        string cardPin,
        List<SaleItemModel> items,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new UseGiftCardCommand(outletId,
            giftCardId,
            payment,
            tenantUserId,
            orderNumber,
            cardPin,
            items);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.UseGiftCardAsync(command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Refunds an amount to a gift card. orderId, externalRefundReference and clientId are
    /// nullable. The remote method it calls is RefundPaymentAsync, not a method named after the
    /// refund command.
    /// </summary>
    public async Task<RefundGiftCardCommandResponse> RefundGiftCardAsync(
        Guid tenantId,
        Guid giftCardId,
        Guid? orderId,
        string transactionId,
        Guid outletId,
        string message,
        Money refundAmount,
        Guid? externalRefundReference,
        Guid? clientId,
        string externalReference,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new RefundGiftCardCommand(tenantId,
            giftCardId,
            orderId,
            transactionId,
            outletId,
            message,
            refundAmount,
            externalRefundReference,
            clientId,
            externalReference);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.RefundPaymentAsync(command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a check together with its order number and paid-at time so that the service can
    /// publish gift cards for the tenant.
    /// </summary>
    public async Task<PublishGiftCardCommandResponse> PublishGiftCardAsync(
        Guid tenantId,
        CheckModel check,
        long orderNo,
        DateTime paidAt,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new PublishGiftCardCommand(tenantId, check, orderNo, paidAt);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.PublishGiftCardAsync(command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Unpublishes the listed gift card ids for a tenant. The response type has no members, so a
    /// completed call returns no data.
    /// </summary>
    public async Task<UnPublishGiftCardCommandResponse> UnPublishGiftCardAsync(Guid tenantId,
        List<Guid> giftCardIds,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new UnPublishGiftCardCommand(tenantId, giftCardIds);

        var giftCardService = GrpcClientFactory.CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await giftCardService.UnPublishGiftCardAsync(command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }
}
