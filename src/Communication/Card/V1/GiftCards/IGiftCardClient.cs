/*
 * Client for gift-card operations: draft creation and update, lookup by id or number, refund
 * validation, payment, refund, publish and unpublish. Each method returns the same response type
 * as a method of IGiftCardService, which takes command and query objects instead of separate
 * arguments. Draft creation and update and payment are keyed by outlet, while lookups, refunds and
 * publishing are keyed by tenant. Every method ends with an IXCorrelationIdProvider and a
 * CancellationToken.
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

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards;

public interface IGiftCardClient
{
    /// <summary>
    /// giftCardNumber may be null, and giftCardNumberType is passed with it; the card amount is a
    /// Money value.
    /// </summary>
    public Task<CreateDraftGiftCardCommandResponse> CreateDraftAsync(Guid outletId, string? giftCardNumber, CardNumberTypes giftCardNumberType, Money amount, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    
    /// <summary>
    /// Same inputs as CreateDraftAsync plus the giftCardId of the draft to change, placed after
    /// outletId.
    /// </summary>
    public Task<UpdateDraftGiftCardCommandResponse> UpdateDraftAsync(Guid outletId, Guid giftCardId, string? giftCardNumber, CardNumberTypes giftCardNumberType, Money amount, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Tenant-scoped lookup by card id; GetDetailByNumberAsync below does the same by number
    /// string.
    /// </summary>
    public Task<DetailGiftCardQueryResponse> GetGiftCardByIdAsync(Guid tenantId, Guid giftCardId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    public Task<DetailGiftCardByNumberQueryResponse> GetDetailByNumberAsync(Guid tenantId, string giftCardNumber, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Checks a refund amount, as Money, against one card of the tenant.
    /// </summary>
    public Task<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefundAsync(Guid tenantId, Guid giftCardId, Money refundAmount, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Pays with a card at an outlet, carrying the paying tenant user, the order number as a long,
    /// the card PIN and the sold items.
    /// </summary>
    public Task<UseGiftCardCommandResponse> UseGiftCardAsync(Guid outletId, Guid giftCardId, Money payment, Guid tenantUserId, long orderNumber, string cardPin, List<SaleItemModel> items, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Many references are nullable: orderId, transactionId, message, externalRefundReference as a
    /// Guid and clientId. externalReference is a non-nullable string.
    /// </summary>
    public Task<RefundGiftCardCommandResponse> RefundGiftCardAsync(Guid tenantId, Guid giftCardId, Guid? orderId, string? transactionId, Guid outletId, string? message, Money refundAmount, Guid? externalRefundReference, Guid? clientId, string externalReference, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Publishes from a CheckModel together with the order number and the time it was paid.
    /// </summary>
    public Task<PublishGiftCardCommandResponse> PublishGiftCardAsync(Guid tenantId, CheckModel check, long orderNo, DateTime paidAt, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Batch call taking a list of card ids for one tenant.
    /// </summary>
    public Task<UnPublishGiftCardCommandResponse> UnPublishGiftCardAsync(Guid tenantId, List<Guid> giftCardIds, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
