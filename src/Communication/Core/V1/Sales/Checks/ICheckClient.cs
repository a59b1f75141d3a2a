/*
 * Declares the caller-side reservation check operations: creating, activating, updating,
 * reassigning and settling a check; starting, completing and refunding its payment; opening table
 * checks and removing empty ones; paying with or valuing a booking gift card; protecting gift
 * products; and reading details, amounts and checks. Each method takes its request message, an
 * IXCorrelationIdProvider and a cancellation token, and returns a Task of the response.
 * ICheckService declares the same operations with the same message types for the serving side.
 */
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ActivateReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CompleteReservationPayment;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CreateReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.OpenReservationTableChecks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.PayReservationGiftCard;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ProtectReservationGiftProducts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ReassignReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RefundReservationPayment;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RemoveEmptyReservationTableChecks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.SettleReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.StartReservationPayment;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.UpdateReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationAmounts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationChecks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationDetails;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks
{
    public interface ICheckClient
    {
        /// <summary>
        /// Command types come from the V1.Commands namespace named after each operation, for
        /// example CreateReservationCheckCommand from Commands.CreateReservation.
        /// </summary>
        Task<CreateReservationCheckCommandResponse> CreateReservationAsync(CreateReservationCheckCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<ActivateReservationCheckCommandResponse> ActivateReservationAsync(ActivateReservationCheckCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<SettleReservationCheckCommandResponse> SettleReservationAsync(SettleReservationCheckCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        /// <summary>
        /// Starting, completing and refunding a payment each have their own command and response
        /// types rather than sharing one payment message.
        /// </summary>
        Task<StartReservationPaymentCommandResponse> StartReservationPaymentAsync(StartReservationPaymentCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<CompleteReservationPaymentCommandResponse> CompleteReservationPaymentAsync(CompleteReservationPaymentCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<RefundReservationPaymentCommandResponse> RefundReservationPaymentAsync(RefundReservationPaymentCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<UpdateReservationCheckCommandResponse> UpdateReservationAsync(UpdateReservationCheckCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        /// <summary>
        /// ReservationCheckQuery lives in Queries.ReservationDetails, not in a namespace named
        /// after this method, and it answers with ReservationCheckQueryResponse.
        /// </summary>
        Task<ReservationCheckQueryResponse> GetReservationAsync(ReservationCheckQuery request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<ReassignReservationCheckCommandResponse> ReassignReservationAsync(ReassignReservationCheckCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        /// <summary>
        /// The amounts query and its response come from Queries.ReservationAmounts.
        /// </summary>
        Task<ReservationCheckAmountsQueryResponse> GetReservationAmountsAsync(ReservationCheckAmountsQuery request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<OpenReservationTableChecksCommandResponse> OpenReservationTableChecksAsync(OpenReservationTableChecksCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the other query types, this one keeps the Get prefix: GetReservationChecksQuery,
        /// from Queries.ReservationChecks.
        /// </summary>
        Task<GetReservationChecksQueryResponse> GetReservationChecksAsync(GetReservationChecksQuery request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        Task<RemoveEmptyReservationTableChecksCommandResponse> RemoveEmptyReservationTableChecksAsync(RemoveEmptyReservationTableChecksCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        /// <summary>
        /// The gift card payment command belongs to the check contracts, under
        /// Commands.PayReservationGiftCard, rather than to the card contracts.
        /// </summary>
        Task<PayReservationGiftCardCommandResponse> PayReservationGiftCardAsync(PayReservationGiftCardCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        /// <summary>
        /// Uses BookingGiftCardValueQuery and BookingGiftCardValueResponse from the card contracts,
        /// the same types as IBookingGiftCardClient.GetValueAsync, so a change to them reaches both
        /// clients.
        /// </summary>
        Task<BookingGiftCardValueResponse> GetBookingGiftCardValueAsync(BookingGiftCardValueQuery request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

        /// <summary>
        /// The command and response come from Commands.ProtectReservationGiftProducts.
        /// </summary>
        Task<ProtectReservationGiftProductsCommandResponse> ProtectReservationGiftProductsAsync(ProtectReservationGiftProductsCommand request, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    }
}
