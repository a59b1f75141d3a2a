/*
 * Declares the caller-side booking gift card operations: reading a card's value, debiting it,
 * cancelling it, restoring it and returning products to it. Each call takes its request message,
 * an IXCorrelationIdProvider and a cancellation token, and yields a Task of the matching response.
 * The message types are shared with IBookingGiftCardService, which declares the same five
 * operations.
 */
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards
{
    public interface IBookingGiftCardClient
    {
        Task<BookingGiftCardValueResponse> GetValueAsync(BookingGiftCardValueQuery query, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<DebitBookingGiftCardResponse> DebitAsync(DebitBookingGiftCardCommand command, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<CancelBookingGiftCardResponse> CancelAsync(CancelBookingGiftCardCommand command, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<RestoreBookingGiftCardResponse> RestoreAsync(RestoreBookingGiftCardCommand command, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<ReturnBookingGiftProductsResponse> ReturnProductsAsync(ReturnBookingGiftProductsCommand command, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    }
}
