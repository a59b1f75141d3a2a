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
using ProtoBuf.Grpc;
using System.ServiceModel;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards;

/// <summary>
/// The wire name is fixed here; the method names below are part of the gRPC contract.
/// </summary>
[ServiceContract(Name = "Weltetor.Wildcat.Communication.Card.V1.GiftCards.IGiftCardService")]
public interface IGiftCardService
{
    /// <summary>
    /// Checks if there any active giftcards for a given tenant
    /// </summary>
    /// <param name="query"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<AnyGiftCardQueryResponse> AnyActiveGiftCardsAsync(AnyGiftCardQuery query, CallContext context = default);

    /// <summary>
    /// Creates a draft gift card
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<CreateDraftGiftCardCommandResponse> CreateDraftGiftCardAsync(CreateDraftGiftCardCommand command, CallContext context = default);

    /// <summary>
    /// Updates a draft gift card
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<UpdateDraftGiftCardCommandResponse> UpdateDraftGiftCardAsync(UpdateDraftGiftCardCommand command, CallContext context = default);
    /// <summary>
    /// Gets the gift card detail based on the gift card id
    /// </summary>
    /// <param name="query"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<DetailGiftCardQueryResponse> GetGiftCardByIdAsync(DetailGiftCardQuery query, CallContext context = default);

    /// <summary>
    /// Gets the gift card detail based on the gift card number
    /// </summary>
    /// <param name="query"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<DetailGiftCardByNumberQueryResponse> GetGiftCardDetailByNumberAsync(DetailGiftCardByNumberQuery query, CallContext context = default);

    /// <summary>
    /// Validates if a gift card can be refunded with the specified amount
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefundAsync(ValidateGiftCardRefundCommand command, CallContext context = default);

    /// <summary>
    /// Uses gift card for payment
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<UseGiftCardCommandResponse> UseGiftCardAsync(UseGiftCardCommand command, CallContext context = default);

    /// <summary>
    /// Refunds a gift card payment
    /// </summary>
    /// <param name="command"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<RefundGiftCardCommandResponse> RefundPaymentAsync(RefundGiftCardCommand command, CallContext context = default);

    /// <summary>
    /// Publish gift card command
    /// </summary>
    /// <param name="context"></param>
    /// <param name="command"></param>
    /// <returns></returns>
    ValueTask<PublishGiftCardCommandResponse> PublishGiftCardAsync(PublishGiftCardCommand command, CallContext context = default);

    /// <summary>
    /// Unpublish gift card command
    /// </summary>
    /// <param name="context"></param>
    /// <param name="command"></param>
    /// <returns></returns>
    ValueTask<UnPublishGiftCardCommandResponse> UnPublishGiftCardAsync(UnPublishGiftCardCommand command, CallContext context = default);
}
