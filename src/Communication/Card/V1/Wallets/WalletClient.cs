/*
 * Sends wallet commands and the QR query to a remote wallet service over gRPC and returns the
 * typed responses. Every public method takes the same path: it packs its arguments into one
 * command or query object, creates an IWalletService proxy on the inherited _grpcChannel, and runs
 * the call through the inherited ExecuteWithErrorHandlingAsync with a call context that
 * GetCallContext builds from the correlation id provider, a timeout and the cancellation token.
 * The timeout is read once from ClientOptions; the two confirmation calls use
 * GetConfirmationTimeout, which lengthens it for the Stammy provider. Besides that timeout the
 * class keeps no state of its own, so it enforces no order between calls such as a top-up and its
 * confirmation.
 */
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ConfirmUseWallet;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment.Cancel;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ManageWalletLinks;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Publish;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Refund;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp.Cancel;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp.ConfirmTopUp;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UnPublish;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDiscount;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Validate;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Queries.Qr;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.ValueObjects;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets;

/// <summary>
/// options and logger go to BaseClient; options is also read below to set the default timeout.
/// </summary>
public class WalletClient(IOptions<ClientOptions> options, ILogger logger) : BaseClient(options, logger), IWalletClient
{
    /// <summary>
    /// TimeOut is taken as seconds once per instance; for example TimeOut 30 gives a 30 s limit for
    /// every call except the confirmations. Later changes to the options do not reach an existing
    /// client.
    /// </summary>
    private readonly TimeSpan _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);

    /// <summary>
    /// Creates a draft wallet for an outlet from a wallet number and its number type.
    /// </summary>
    public async Task<CreateDraftWalletCommandResponse> CreateDraftAsync(Guid outletId, string walletNumber, WalletNumberTypes walletNumberType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new CreateDraftWalletCommand(outletId, walletNumber, walletNumberType);

        // A new service proxy is made on each call from the shared channel; the null-forgiving
        // operator only silences the compiler and adds no run-time check.
        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        // The lambda defers the remote call, so it runs when ExecuteWithErrorHandlingAsync invokes
        // it, and GetCallContext is evaluated at that moment with the default timeout.
        return await ExecuteWithErrorHandlingAsync(async () => await walletService.CreateDraftWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Like CreateDraftAsync, but it names an existing draft by draftId and sends the outlet,
    /// number and number type again.
    /// </summary>
    public async Task<UpdateDraftWalletCommandResponse> UpdateDraftAsync(Guid draftId, Guid outletId, string walletNumber, WalletNumberTypes walletNumberType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new UpdateDraftWalletCommand(draftId, outletId, walletNumber, walletNumberType);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.UpdateDraftWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Sends the tenant, an optional wallet and both the old and the new discount id; null values
    /// are passed on as they are, and the service decides what they mean.
    /// </summary>
    public async Task<UpdateDiscountWalletCommandResponse> UpdateDiscountAsync(Guid tenantId, Guid? walletId, Guid? oldDiscountId, Guid? newDiscountId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new UpdateDiscountWalletCommand(tenantId, walletId, oldDiscountId, newDiscountId);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.UpdateDiscountAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Charges a Money payment to a wallet for one check payment; walletId may be null.
    /// CancelUseWalletAsync later names the same payment by checkId and paymentId.
    /// </summary>
    public async Task<CreatePaymentWalletCommandResponse> UseWalletAsync(
        Guid outletId,
        Guid? walletId,
        Money payment,
        Guid tenantUserId,
        long orderNumber,
        WalletProviderTypes walletProviderType,
        Guid checkId,
        Guid paymentId,
        IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new CreatePaymentWalletCommand(outletId, walletId, payment, tenantUserId, orderNumber, walletProviderType, checkId, paymentId);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        // The command goes to the service operation named UseGiftCardAsync.
        return await ExecuteWithErrorHandlingAsync(async () => await walletService.UseGiftCardAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Reverses a wallet payment named by outlet, check and payment ids plus provider, using the
    /// default timeout even though confirmation calls get a provider-specific one.
    /// </summary>
    public async Task<CancelPaymentWalletCommandResponse> CancelUseWalletAsync(Guid outletId, Guid checkId, Guid paymentId, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new CancelPaymentWalletCommand(outletId, checkId, paymentId, walletProviderType);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.CancelUseWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// walletId, orderId and message may be null; refundAmount is passed through with no check on
    /// this side.
    /// </summary>
    public async Task<RefundPaymentWalletCommandResponse> RefundWalletAsync(Guid tenantId, Guid? walletId, Guid outletId, Guid? orderId, string transactionId, string? message, Money refundAmount, string externalRefundReference, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new RefundPaymentWalletCommand(tenantId, walletId, outletId, orderId, transactionId, message, refundAmount, externalRefundReference, walletProviderType);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.RefundWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// walletId is required here, whereas RefundWalletAsync accepts a null walletId.
    /// </summary>
    public async Task<ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(Guid tenantId, Guid walletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new ValidateWalletRefundCommand(tenantId, walletId);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.ValidateWalletRefundAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Sends the whole CheckModel together with its order number and payment time so the service
    /// can publish the wallets tied to that paid check.
    /// </summary>
    public async Task<PublishWalletCommandResponse> PublishWalletAsync(Guid tenantId, CheckModel check, long orderNo, DateTime paidAt, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new PublishWalletCommand(tenantId, check, orderNo, paidAt);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.PublishWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// walletIds goes into the command as given; an empty list is not rejected on this side.
    /// </summary>
    public async Task<UnPublishWalletCommandResponse> UnPublishWalletAsync(Guid tenantId, List<Guid> walletIds, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new UnPublishWalletCommand(tenantId, walletIds);
        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();
        return await ExecuteWithErrorHandlingAsync(async () => await walletService.UnPublishWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Starts a top-up of totalAmount for one check payment; ConfirmTopUpWalletAsync and
    /// CancelTopUpWalletAsync refer to it by the same outlet, check and payment ids and provider.
    /// </summary>
    public async Task<TopUpWalletCommandResponse> TopUpWalletAsync(Guid outletId, Guid checkId, Guid paymentId, Money totalAmount, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new TopUpWalletCommand(outletId, checkId, paymentId, totalAmount, walletProviderType);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.TopUpWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<ConfirmTopUpWalletCommandResponse> ConfirmTopUpWalletAsync(Guid outletId, Guid checkId, Guid paymentId, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new ConfirmTopUpWalletCommand(outletId, checkId, paymentId, walletProviderType);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        // Passes the provider-dependent timeout instead of _timeout, so a Stammy confirmation gets
        // the longer window.
        return await ExecuteWithErrorHandlingAsync(async () => await walletService.ConfirmTopUpWalletAsync(command, GetCallContext(correlationIdProvider, GetConfirmationTimeout(walletProviderType), cancellationToken)));
    }

    /// <summary>
    /// Uses the default timeout for every provider; only the confirmation calls get the Stammy
    /// extension.
    /// </summary>
    public async Task<CancelTopUpWalletCommandResponse> CancelTopUpWalletAsync(Guid outletId, Guid checkId, Guid paymentId, WalletProviderTypes walletProviderType,
        IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new CancelTopUpWalletCommand(outletId, checkId, paymentId, walletProviderType);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.CancelTopUpWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Unlike the other methods, the amount here is a plain decimal rather than Money, and it is
    /// sent as a query object rather than a command.
    /// </summary>
    public async Task<WalletQrQueryResponse> GetWalletQrAsync(WalletProviderTypes walletProviderType, Guid tenantId, decimal amount, Guid checkId, Guid paymentId, WalletQrTypes type, IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new WalletQrQuery(walletProviderType, tenantId, amount, checkId, paymentId, type);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.GetWalletQrAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Sends walletId together with linkingWalletNumber, which names the other wallet by its number
    /// as text rather than by an id.
    /// </summary>
    public async Task<ManageWalletLinkCommandResponse> ManageWalletLinkAsync(Guid outletId, Guid walletId, string linkingWalletNumber, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new ManageWalletLinkCommand(outletId, walletId, linkingWalletNumber);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.ManageWalletLinkAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    /// <summary>
    /// Names the operation to confirm by transactionId alone, not by check and payment ids; like
    /// ConfirmTopUpWalletAsync, it uses the provider-dependent timeout.
    /// </summary>
    public async Task<ConfirmUseWalletCommandResponse> ConfirmUseWalletAsync(Guid outletId, string transactionId, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new ConfirmUseWalletCommand(outletId, transactionId, walletProviderType);

        var walletService = _grpcChannel!.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.ConfirmUseWalletAsync(command, GetCallContext(correlationIdProvider, GetConfirmationTimeout(walletProviderType), cancellationToken)));
    }

    /// <summary>
    /// Adds a fixed 60 s for Stammy and returns the default for any other provider; for example
    /// TimeOut 30 gives 90 s for Stammy and 30 s otherwise. Only the two confirmation methods call
    /// it.
    /// </summary>
    private TimeSpan GetConfirmationTimeout(WalletProviderTypes walletProviderType)
    {
        return walletProviderType == WalletProviderTypes.Stammy
            ? _timeout + TimeSpan.FromSeconds(60)
            : _timeout;
    }
}
