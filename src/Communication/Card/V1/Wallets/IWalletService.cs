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
using ProtoBuf.Grpc;
using System.ServiceModel;
using ConfirmUseWallet = Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ConfirmUseWallet;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets;

[ServiceContract(Name = "Weltetor.Wildcat.Communication.Card.V1.Wallets.IWalletService")]
public interface IWalletService
{
    /// <summary>
    /// Creates a draft wallet
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<CreateDraftWalletCommandResponse> CreateDraftWalletAsync(CreateDraftWalletCommand command, CallContext context = default);

    /// <summary>
    /// Updates a draft wallet
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<UpdateDraftWalletCommandResponse> UpdateDraftWalletAsync(UpdateDraftWalletCommand command, CallContext context = default);

    /// <summary>
    /// Updates the discount for a given wallet
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<UpdateDiscountWalletCommandResponse> UpdateDiscountAsync(UpdateDiscountWalletCommand command, CallContext context = default);

    /// <summary>
    /// Uses wallet for payment
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<CreatePaymentWalletCommandResponse> UseGiftCardAsync(CreatePaymentWalletCommand command, CallContext context = default);

    /// <summary>
    /// Refunds a wallet payment
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<RefundPaymentWalletCommandResponse> RefundWalletAsync(RefundPaymentWalletCommand command, CallContext context = default);
    
    /// <summary>
    /// Validates if a wallet can be refunded
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(ValidateWalletRefundCommand command, CallContext context = default);

    /// <summary>
    /// Publish wallet command
    /// </summary>
    /// <param name="context"></param>
    /// <param name="command"></param>
    /// <returns></returns>
    ValueTask<PublishWalletCommandResponse> PublishWalletAsync(PublishWalletCommand command, CallContext context = default);

    /// <summary>
    /// Unpublish wallet command
    /// </summary>
    /// <param name="context"></param>
    /// <param name="command"></param>
    /// <returns></returns>
    ValueTask<UnPublishWalletCommandResponse> UnPublishWalletAsync(UnPublishWalletCommand command, CallContext context = default);

    /// <summary>
    /// Tops up a wallet
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<TopUpWalletCommandResponse> TopUpWalletAsync(TopUpWalletCommand command, CallContext context = default);

    /// <summary>
    /// Confirms a wallet top up
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<ConfirmTopUpWalletCommandResponse> ConfirmTopUpWalletAsync(ConfirmTopUpWalletCommand command, CallContext context = default);

    /// <summary>
    /// Cancels a wallet top up
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<CancelTopUpWalletCommandResponse> CancelTopUpWalletAsync(CancelTopUpWalletCommand command, CallContext context = default);

    /// <summary>
    /// Cancels a wallet payment
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<CancelPaymentWalletCommandResponse> CancelUseWalletAsync(CancelPaymentWalletCommand command, CallContext context = default);

    /// <summary>
    ///  Gets the wallet QR code
    /// </summary>
    /// <param name="query"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<WalletQrQueryResponse> GetWalletQrAsync(WalletQrQuery query, CallContext context = default);

    /// <summary>
    /// Manages Wallet linking
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<ManageWalletLinkCommandResponse> ManageWalletLinkAsync(ManageWalletLinkCommand command, CallContext context = default);

    /// <summary>
    /// Confirms a wallet use (payment capture)
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<ConfirmUseWallet.ConfirmUseWalletCommandResponse> ConfirmUseWalletAsync(ConfirmUseWallet.ConfirmUseWalletCommand command, CallContext context = default);
}
