// Stand-in for the card service's gift-card, wallet and booking gift-card contracts.
using ProtoBuf.Grpc;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.CreateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Refund;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UnPublish;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UpdateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UseGiftCard;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Validate;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.AnyGiftCard;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.Detail;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.DetailByNumber;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Print = Weltetor.Wildcat.Shared.ValueObjects.Printing.Print;
using W = Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ConfirmUseWallet;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment.Cancel;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ManageWalletLinks;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Refund;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp.Cancel;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp.ConfirmTopUp;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDiscount;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDraft;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Queries.Qr;
using WalletModel = Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.WalletModel;
using WalletPublish = Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Publish;
using WalletUnPublish = Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UnPublish;
using WalletValidate = Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Validate;

namespace GrpcStandIn;

public class BookingGiftCardService : IBookingGiftCardService
{
    // No card balances are kept here, so the value is known only by the card asked about.
    public ValueTask<BookingGiftCardValueResponse> GetValueAsync(BookingGiftCardValueQuery query, CallContext context = default)
        => ValueTask.FromResult(new BookingGiftCardValueResponse(Guid.Empty, query.TenantId, query.GiftCardNumber, null, null, null, null, DateTime.UtcNow, new List<RestoredGiftCardValue>()));

    public ValueTask<DebitBookingGiftCardResponse> DebitAsync(DebitBookingGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new DebitBookingGiftCardResponse(command.OperationId, Guid.NewGuid(), command.Payment, command.VisitCredit));

    public ValueTask<CancelBookingGiftCardResponse> CancelAsync(CancelBookingGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new CancelBookingGiftCardResponse(command.OperationId, Guid.NewGuid(), command.Payment, command.VisitCredit, DateTime.UtcNow));

    public ValueTask<RestoreBookingGiftCardResponse> RestoreAsync(RestoreBookingGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new RestoreBookingGiftCardResponse(command.OperationId, Guid.NewGuid(), command.Amount, null, DateTime.UtcNow));

    public ValueTask<ReturnBookingGiftProductsResponse> ReturnProductsAsync(ReturnBookingGiftProductsCommand command, CallContext context = default)
        => ValueTask.FromResult(new ReturnBookingGiftProductsResponse(command.OperationId, command.GiftCardId, DateTime.UtcNow.Ticks, null, command.Lines));
}

public class GiftCardService : IGiftCardService
{
    private static GiftCardModel Card(Guid id, Guid tenantId, string number, CardNumberTypes? type, Money? amount)
        => new(id, tenantId, number, type, null, null, amount, amount, null, null, null);

    public ValueTask<AnyGiftCardQueryResponse> AnyActiveGiftCardsAsync(AnyGiftCardQuery query, CallContext context = default)
        => ValueTask.FromResult(new AnyGiftCardQueryResponse(false));

    public ValueTask<CreateDraftGiftCardCommandResponse> CreateDraftGiftCardAsync(CreateDraftGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateDraftGiftCardCommandResponse(Card(Guid.NewGuid(), Guid.Empty, command.GiftCardNumber, command.GiftCardNumberType, command.Amount)));

    public ValueTask<UpdateDraftGiftCardCommandResponse> UpdateDraftGiftCardAsync(UpdateDraftGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new UpdateDraftGiftCardCommandResponse(Card(command.GiftCardId, Guid.Empty, command.GiftCardNumber, command.GiftCardNumberType, command.Amount)));

    public ValueTask<DetailGiftCardQueryResponse> GetGiftCardByIdAsync(DetailGiftCardQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailGiftCardQueryResponse(Card(query.GiftCardId, query.TenantId, null, null, null)));

    public ValueTask<DetailGiftCardByNumberQueryResponse> GetGiftCardDetailByNumberAsync(DetailGiftCardByNumberQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailGiftCardByNumberQueryResponse(Card(Guid.Empty, query.TenantId, query.GiftCardNumber, null, null)));

    public ValueTask<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefundAsync(ValidateGiftCardRefundCommand command, CallContext context = default)
        => ValueTask.FromResult(new ValidateGiftCardRefundCommandResponse(new GiftCardRefundValidityModel(command.RefundAmount.Amount > 0, null)));

    public ValueTask<UseGiftCardCommandResponse> UseGiftCardAsync(UseGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new UseGiftCardCommandResponse(new UseGiftCardInfo(Guid.NewGuid().ToString())));

    public ValueTask<RefundGiftCardCommandResponse> RefundPaymentAsync(RefundGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new RefundGiftCardCommandResponse(new RefundGiftCardGiftCardInfo(command.TransactionId)));

    public ValueTask<PublishGiftCardCommandResponse> PublishGiftCardAsync(PublishGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new PublishGiftCardCommandResponse(new List<Print>()));

    public ValueTask<UnPublishGiftCardCommandResponse> UnPublishGiftCardAsync(UnPublishGiftCardCommand command, CallContext context = default)
        => ValueTask.FromResult(new UnPublishGiftCardCommandResponse());
}

public class WalletService : W.IWalletService
{
    private static WalletModel Wallet(Guid id, Guid tenantId, string number, WalletNumberTypes type)
        => new(id, tenantId, null, number, type, null, null, null, null, false, null, null);

    public ValueTask<CreateDraftWalletCommandResponse> CreateDraftWalletAsync(CreateDraftWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateDraftWalletCommandResponse(Wallet(Guid.NewGuid(), Guid.Empty, command.WalletNumber, command.WalletNumberType)));

    public ValueTask<UpdateDraftWalletCommandResponse> UpdateDraftWalletAsync(UpdateDraftWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new UpdateDraftWalletCommandResponse(Wallet(command.DraftId, Guid.Empty, command.WalletNumber, command.WalletNumberType)));

    public ValueTask<UpdateDiscountWalletCommandResponse> UpdateDiscountAsync(UpdateDiscountWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new UpdateDiscountWalletCommandResponse(command.WalletId is { } id
            ? new List<WalletModel> { new(id, command.TenantId, null, null, default, null, null, null, command.NewDiscountId, true, null, null) }
            : new List<WalletModel>()));

    public ValueTask<CreatePaymentWalletCommandResponse> UseGiftCardAsync(CreatePaymentWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreatePaymentWalletCommandResponse(new CreatePaymentWalletInfo(Guid.NewGuid().ToString(), command.WalletProviderType, null)));

    public ValueTask<RefundPaymentWalletCommandResponse> RefundWalletAsync(RefundPaymentWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new RefundPaymentWalletCommandResponse(new RefundPaymentWalletInfo(command.TransactionId)));

    public ValueTask<WalletValidate.ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(WalletValidate.ValidateWalletRefundCommand command, CallContext context = default)
        => ValueTask.FromResult(new WalletValidate.ValidateWalletRefundCommandResponse(new WalletValidate.WalletRefundValidityModel(command.WalletId != Guid.Empty, null)));

    public ValueTask<WalletPublish.PublishWalletCommandResponse> PublishWalletAsync(WalletPublish.PublishWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new WalletPublish.PublishWalletCommandResponse(new List<Print>()));

    public ValueTask<WalletUnPublish.UnPublishWalletCommandResponse> UnPublishWalletAsync(WalletUnPublish.UnPublishWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new WalletUnPublish.UnPublishWalletCommandResponse());

    public ValueTask<TopUpWalletCommandResponse> TopUpWalletAsync(TopUpWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new TopUpWalletCommandResponse(new TopUpWalletInfo(command.PaymentId.ToString(), null, null)));

    public ValueTask<ConfirmTopUpWalletCommandResponse> ConfirmTopUpWalletAsync(ConfirmTopUpWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new ConfirmTopUpWalletCommandResponse(new TopUpWalletInfo(command.PaymentId.ToString(), null, null)));

    public ValueTask<CancelTopUpWalletCommandResponse> CancelTopUpWalletAsync(CancelTopUpWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new CancelTopUpWalletCommandResponse());

    public ValueTask<CancelPaymentWalletCommandResponse> CancelUseWalletAsync(CancelPaymentWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new CancelPaymentWalletCommandResponse());

    public ValueTask<WalletQrQueryResponse> GetWalletQrAsync(WalletQrQuery query, CallContext context = default)
    {
        var link = $"wallet://pay/{query.CheckId}/{query.PaymentId}?amount={query.Amount}";
        var payload = new WalletQrPayloadModel((int)(query.Amount * 100), query.CheckId.ToString(), query.PaymentId.ToString(), query.Type.ToString(), link, query.PaymentId.ToString());
        return ValueTask.FromResult(new WalletQrQueryResponse(new WalletQrQueryInfo(payload, System.Text.Encoding.UTF8.GetBytes(link), link)));
    }

    public ValueTask<ManageWalletLinkCommandResponse> ManageWalletLinkAsync(ManageWalletLinkCommand command, CallContext context = default)
        => ValueTask.FromResult(new ManageWalletLinkCommandResponse(Wallet(command.WalletId, Guid.Empty, command.LinkingWalletNumber, default)));

    public ValueTask<ConfirmUseWalletCommandResponse> ConfirmUseWalletAsync(ConfirmUseWalletCommand command, CallContext context = default)
        => ValueTask.FromResult(new ConfirmUseWalletCommandResponse(null));
}
