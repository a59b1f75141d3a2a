/*
 * Defines the reservation check operations as a gRPC code-first contract for protobuf-net.Grpc. It
 * matches ICheckClient method for method, with the same request and response types. Each method
 * returns a ValueTask and takes an optional CallContext, so implementations read call metadata and
 * cancellation from that context rather than from separate parameters.
 */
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
using ProtoBuf.Grpc;
using ServiceContractAttribute = System.ServiceModel.ServiceContractAttribute;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks;

/// <summary>
/// protobuf-net.Grpc binds interfaces marked with this attribute. Method names, with Async dropped,
/// become the operation names, so renaming a method breaks peers that still call the old name.
/// </summary>
[ServiceContract]
public interface ICheckService
{
    /// <summary>
    /// The CallContext default lets in-process callers invoke a method with the request alone.
    /// </summary>
    ValueTask<CreateReservationCheckCommandResponse> CreateReservationAsync(
        CreateReservationCheckCommand request,
        CallContext context = default
    );

    ValueTask<ActivateReservationCheckCommandResponse> ActivateReservationAsync(
        ActivateReservationCheckCommand request,
        CallContext context = default
    );

    ValueTask<SettleReservationCheckCommandResponse> SettleReservationAsync(
        SettleReservationCheckCommand request,
        CallContext context = default
    );

    ValueTask<StartReservationPaymentCommandResponse> StartReservationPaymentAsync(
        StartReservationPaymentCommand request,
        CallContext context = default
    );

    ValueTask<CompleteReservationPaymentCommandResponse> CompleteReservationPaymentAsync(
        CompleteReservationPaymentCommand request,
        CallContext context = default
    );

    ValueTask<RefundReservationPaymentCommandResponse> RefundReservationPaymentAsync(
        RefundReservationPaymentCommand request,
        CallContext context = default
    );

    ValueTask<UpdateReservationCheckCommandResponse> UpdateReservationAsync(
        UpdateReservationCheckCommand request,
        CallContext context = default
    );

    /// <summary>
    /// Takes ReservationCheckQuery from Queries.ReservationDetails. The namespaces of the query
    /// types do not all follow the method names.
    /// </summary>
    ValueTask<ReservationCheckQueryResponse> GetReservationAsync(
        ReservationCheckQuery request,
        CallContext context = default
    );

    ValueTask<ReassignReservationCheckCommandResponse> ReassignReservationAsync(
        ReassignReservationCheckCommand request,
        CallContext context = default
    );

    ValueTask<ReservationCheckAmountsQueryResponse> GetReservationAmountsAsync(
        ReservationCheckAmountsQuery request,
        CallContext context = default
    );

    ValueTask<OpenReservationTableChecksCommandResponse> OpenReservationTableChecksAsync(
        OpenReservationTableChecksCommand request,
        CallContext context = default
    );

    /// <summary>
    /// GetReservationChecksQuery keeps the Get prefix that the other query types lack.
    /// </summary>
    ValueTask<GetReservationChecksQueryResponse> GetReservationChecksAsync(
        GetReservationChecksQuery request,
        CallContext context = default
    );

    ValueTask<RemoveEmptyReservationTableChecksCommandResponse> RemoveEmptyReservationTableChecksAsync(
        RemoveEmptyReservationTableChecksCommand request,
        CallContext context = default
    );

    /// <summary>
    /// Gift card payment is declared on this check service. The card value query below reuses the
    /// card contract's types instead.
    /// </summary>
    ValueTask<PayReservationGiftCardCommandResponse> PayReservationGiftCardAsync(
        PayReservationGiftCardCommand request,
        CallContext context = default
    );

    /// <summary>
    /// Uses the same BookingGiftCardValueQuery and BookingGiftCardValueResponse as
    /// IBookingGiftCardService.GetValueAsync, so the two services share one message shape and a
    /// field change there alters both.
    /// </summary>
    ValueTask<BookingGiftCardValueResponse> GetBookingGiftCardValueAsync(
        BookingGiftCardValueQuery request,
        CallContext context = default
    );

    /// <summary>
    /// ICheckClient declares the matching ProtectReservationGiftProductsAsync with the same command
    /// and response.
    /// </summary>
    ValueTask<ProtectReservationGiftProductsCommandResponse> ProtectReservationGiftProductsAsync(
        ProtectReservationGiftProductsCommand request,
        CallContext context = default
    );

}
