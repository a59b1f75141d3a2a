/*
 * Code-first gRPC contract that protobuf-net.Grpc can turn into a service proxy because of the
 * ServiceContract attribute. Each operation takes one command object and an optional CallContext
 * and returns a ValueTask of its response.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Cancel;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Refund;
using ProtoBuf.Grpc;
using System.ServiceModel;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts;

[ServiceContract]
public interface IReservationCheckoutService
{
    /// <summary>
    /// The context parameter defaults to default, so callers may leave it out.
    /// </summary>
    ValueTask<CreateReservationCheckoutCommandResponse> CreateAsync(
        CreateReservationCheckoutCommand command,
        CallContext context = default);

    ValueTask<CancelReservationCheckoutCommandResponse> CancelAsync(
        CancelReservationCheckoutCommand command,
        CallContext context = default);

    ValueTask<RefundReservationCheckoutCommandResponse> RefundAsync(
        RefundReservationCheckoutCommand command,
        CallContext context = default);
}
