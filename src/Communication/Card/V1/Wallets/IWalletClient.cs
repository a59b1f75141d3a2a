/*
 * Client for the wallet lifecycle: draft create and update, discount change, payment with cancel
 * and confirm, refund and its validation, publish and unpublish, top-up with confirm and cancel,
 * QR retrieval and wallet linking. Each method returns the same response type as a method of
 * IWalletService; UseWalletAsync pairs with IWalletService.UseGiftCardAsync through
 * CreatePaymentWalletCommandResponse. Payment, cancel, top-up and QR calls identify the operation
 * by a checkId and paymentId pair plus a WalletProviderTypes value. ConfirmUseWalletAsync uses a
 * transactionId instead. Every method ends with an IXCorrelationIdProvider and a
 * CancellationToken.
 */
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
using ConfirmUseWallet = Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ConfirmUseWallet;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets;

public interface IWalletClient
{
    /// <summary>
    /// Creates a draft at an outlet from a wallet number and its WalletNumberTypes.
    /// </summary>
    Task<CreateDraftWalletCommandResponse> CreateDraftAsync(Guid outletId, string walletNumber, WalletNumberTypes walletNumberType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    
    /// <summary>
    /// draftId comes before outletId here, unlike IGiftCardClient.UpdateDraftAsync, so positional
    /// arguments must follow this order.
    /// </summary>
    Task<UpdateDraftWalletCommandResponse> UpdateDraftAsync(Guid draftId, Guid outletId, string walletNumber, WalletNumberTypes walletNumberType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// walletId, oldDiscountId and newDiscountId are all nullable Guids.
    /// </summary>
    Task<UpdateDiscountWalletCommandResponse> UpdateDiscountAsync(Guid tenantId, Guid? walletId, Guid? oldDiscountId, Guid? newDiscountId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    
    /// <summary>
    /// walletId may be null; checkId and paymentId identify this payment, and CancelUseWalletAsync
    /// takes the same pair to undo it.
    /// </summary>
    Task<CreatePaymentWalletCommandResponse> UseWalletAsync(Guid outletId, Guid? walletId, Money payment, Guid tenantUserId, long orderNumber, WalletProviderTypes walletProviderType, Guid checkId , Guid paymentId , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    
    /// <summary>
    /// Takes no amount; the payment is found by outlet, check, payment and provider.
    /// </summary>
    Task<CancelPaymentWalletCommandResponse> CancelUseWalletAsync(Guid outletId, Guid checkId, Guid paymentId, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    
    /// <summary>
    /// externalRefundReference is a string here, whereas IGiftCardClient.RefundGiftCardAsync takes
    /// a nullable Guid.
    /// </summary>
    Task<RefundPaymentWalletCommandResponse> RefundWalletAsync(Guid tenantId, Guid? walletId, Guid outletId, Guid? orderId, string? transactionId, string? message, Money refundAmount, string? externalRefundReference, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Takes only tenant and wallet id, with no refund amount, unlike the gift-card validation.
    /// </summary>
    Task<ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(Guid tenantId, Guid walletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Reuses the gift-card Publish CheckModel type rather than a wallet-specific model.
    /// </summary>
    Task<PublishWalletCommandResponse> PublishWalletAsync(Guid tenantId, GiftCards.V0.Commands.Publish.CheckModel check, long orderNo, DateTime paidAt, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    Task<UnPublishWalletCommandResponse> UnPublishWalletAsync(Guid tenantId, List<Guid> walletIds, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    // For top up
    Task<TopUpWalletCommandResponse> TopUpWalletAsync(Guid outletId, Guid checkId, Guid paymentId, Money totalAmount, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    
    /// <summary>
    /// Same outlet, check, payment and provider identifiers as TopUpWalletAsync, without the
    /// amount.
    /// </summary>
    Task<ConfirmTopUpWalletCommandResponse> ConfirmTopUpWalletAsync(Guid outletId, Guid checkId,  Guid paymentId, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    
    /// <summary>
    /// Takes the same identifiers as ConfirmTopUpWalletAsync.
    /// </summary>
    Task<CancelTopUpWalletCommandResponse> CancelTopUpWalletAsync(Guid outletId, Guid checkId,Guid paymentId, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// amount is a plain decimal, not Money as in the other payment calls; type selects a
    /// WalletQrTypes value.
    /// </summary>
    Task<WalletQrQueryResponse> GetWalletQrAsync(WalletProviderTypes walletProviderType, Guid tenantId, decimal amount, Guid checkId, Guid paymentId, WalletQrTypes type, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    // For Linking Wallet
    Task<ManageWalletLinkCommandResponse> ManageWalletLinkAsync(Guid outletId, Guid walletId, string linkingWalletNumber, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Identifies the payment to confirm by transactionId and provider rather than by check and
    /// payment ids.
    /// </summary>
    Task<ConfirmUseWallet.ConfirmUseWalletCommandResponse> ConfirmUseWalletAsync(Guid outletId, string transactionId, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
