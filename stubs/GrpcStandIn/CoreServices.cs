// Stand-in for the core service's contracts: accounts, Adyen integrations, cuisines, images,
// integrations, outlets and their clients, reservation checkouts, checks, orders and tenants.
using ProtoBuf.Grpc;
using Weltetor.Wildcat.Shared.Communication;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0.Commands.Convert;
using Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations;
using Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations.V0.Queries.CardDetail;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines.V0.Queries.Lookup;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations.Update;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients.VirtualPoses.V0.Commands.AssignLicense;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Cancel;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Refund;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;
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
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailedList;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Details;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Revenue;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.UnhandledInvoiceOrders;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.List;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using OrderModel = Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.OrderModel;

namespace GrpcStandIn;

public class AccountService : IAccountService
{
    // Each account number maps to the id derived from it.
    public ValueTask<ConvertAccountNumbersCommandResponse> ConvertNumbersToIdsAsync(ConvertAccountNumbersCommand command, CallContext context = default)
        => ValueTask.FromResult(new ConvertAccountNumbersCommandResponse((command.AccountNumbers ?? new()).Distinct().ToDictionary(n => n, n => $"{command.TenantId}:{n}".ToDeterministicGuid())));
}

public class AdyenIntegrationService : IAdyenIntegrationService
{
    // The token names the terminal that read the card.
    public ValueTask<CardDetailAdyenIntegrationQueryResponse> GetCardTokenAsync(CardDetailAdyenIntegrationQuery query, CallContext context = default)
        => ValueTask.FromResult(new CardDetailAdyenIntegrationQueryResponse($"{query.OutletId}:{query.TerminalId}".ToDeterministicGuid().ToString("N"), null));
}

public class CuisineService : ICuisineService
{
    // Each cuisine id is named by itself.
    public ValueTask<LookupCuisinesQueryResponse> LookupAsync(LookupCuisinesQuery query, CallContext context = default)
        => ValueTask.FromResult(new LookupCuisinesQueryResponse((query.CuisineIds ?? []).Distinct().ToDictionary(id => id, id => $"Cuisine {id}")));
}

public class ImageService : IImageService
{
    // No images are stored here.
    public ValueTask<DetailEntityImagesQueryResponse> GetEntityImageDetailsAsync(DetailEntityImagesQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailEntityImagesQueryResponse(new List<ProductImageModel>()));
}

public class CoreIntegrationService : Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations.IIntegrationService
{
    public ValueTask UpdateAccountingDetailsAsync(UpdateAccountingDetailsCommand command, CallContext context = default) => ValueTask.CompletedTask;
}

public class OutletClientService : IOutletClientService
{
    public ValueTask AssignLicenseCommandAsync(AssignLicenseCommand command, CallContext context = default) => ValueTask.CompletedTask;
}

public class OutletService : IOutletService
{
    // One empty summary per outlet asked about.
    public ValueTask<GetOutletOperationsSummaryQueryResponse> GetOutletOperationsSummaryAsync(GetOutletOperationsSummaryQuery query, CallContext context = default)
        => ValueTask.FromResult(new GetOutletOperationsSummaryQueryResponse(
            (query.OutletIds ?? new()).Select(id => new OutletOperationsSummaryModel { OutletId = id, PosClients = new List<PosClientStatusModel>() }).ToList(), DateTime.UtcNow));
}

public class ReservationCheckoutService : IReservationCheckoutService
{
    public ValueTask<CreateReservationCheckoutCommandResponse> CreateAsync(CreateReservationCheckoutCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateReservationCheckoutCommandResponse(command.IdempotencyKey.ToDeterministicGuid(),
            (command.DepositAmount ?? 0) + (command.ReservationFee ?? 0) + (command.PackageLines ?? new List<PackageLine>()).Sum(l => l.Quantity * l.UnitPrice)));

    public ValueTask<CancelReservationCheckoutCommandResponse> CancelAsync(CancelReservationCheckoutCommand command, CallContext context = default)
        => ValueTask.FromResult(new CancelReservationCheckoutCommandResponse(true));

    public ValueTask<RefundReservationCheckoutCommandResponse> RefundAsync(RefundReservationCheckoutCommand command, CallContext context = default)
        => ValueTask.FromResult(new RefundReservationCheckoutCommandResponse(command.IdempotencyKey, command.RefundAmount));
}

public class CheckService : ICheckService
{
    public ValueTask<CreateReservationCheckCommandResponse> CreateReservationAsync(CreateReservationCheckCommand request, CallContext context = default)
        => ValueTask.FromResult(new CreateReservationCheckCommandResponse(request.IdempotencyKey.ToDeterministicGuid(), 1, CheckTypes.Reservation,
            request.DepositAmount + request.ReservationFee + (request.Lines ?? new()).Where(l => !l.PayAtArrival).Sum(l => l.Quantity * l.UnitPrice), request.Currency, false));

    public ValueTask<ActivateReservationCheckCommandResponse> ActivateReservationAsync(ActivateReservationCheckCommand request, CallContext context = default)
        => ValueTask.FromResult(new ActivateReservationCheckCommandResponse(request.CheckId, CheckTypes.Reservation, request.CoreTableId, request.GuestCount));

    public ValueTask<SettleReservationCheckCommandResponse> SettleReservationAsync(SettleReservationCheckCommand request, CallContext context = default)
        => ValueTask.FromResult(new SettleReservationCheckCommandResponse(request.CheckId,
            new ReservationCheckSettlement(Guid.NewGuid(), request.Reason, request.PolicySnapshotReference, request.KeptAmount, 0, DateTime.UtcNow), true));

    public ValueTask<StartReservationPaymentCommandResponse> StartReservationPaymentAsync(StartReservationPaymentCommand request, CallContext context = default)
        => ValueTask.FromResult(new StartReservationPaymentCommandResponse(request.CheckId, request.IdempotencyKey.ToDeterministicGuid(),
            CheckPaymentStatuses.Processing, PaymentProviderResults.ActionRequired, request.PaymentProviderData));

    public ValueTask<CompleteReservationPaymentCommandResponse> CompleteReservationPaymentAsync(CompleteReservationPaymentCommand request, CallContext context = default)
        => ValueTask.FromResult(new CompleteReservationPaymentCommandResponse(request.CheckId, request.PaymentId,
            CheckPaymentStatuses.Completed, PaymentProviderResults.Completed, request.PaymentProviderData));

    public ValueTask<RefundReservationPaymentCommandResponse> RefundReservationPaymentAsync(RefundReservationPaymentCommand request, CallContext context = default)
        => ValueTask.FromResult(new RefundReservationPaymentCommandResponse(request.CheckId, request.PaymentId, request.IdempotencyKey.ToDeterministicGuid(),
            request.Amount, DateTime.UtcNow, CheckPaymentStatuses.Completed));

    public ValueTask<UpdateReservationCheckCommandResponse> UpdateReservationAsync(UpdateReservationCheckCommand request, CallContext context = default)
        => ValueTask.FromResult(new UpdateReservationCheckCommandResponse(request.CheckId, 0, null, false));

    public ValueTask<ReservationCheckQueryResponse> GetReservationAsync(ReservationCheckQuery request, CallContext context = default)
        => ValueTask.FromResult(new ReservationCheckQueryResponse(request.CheckId, 0, CheckTypes.Reservation, false, null, 0, 0, 0,
            new List<ReservationCheckPayment>(), null, false));

    public ValueTask<ReassignReservationCheckCommandResponse> ReassignReservationAsync(ReassignReservationCheckCommand request, CallContext context = default)
        => ValueTask.FromResult(new ReassignReservationCheckCommandResponse(request.CheckId, request.TableId, DateTime.UtcNow));

    public ValueTask<ReservationCheckAmountsQueryResponse> GetReservationAmountsAsync(ReservationCheckAmountsQuery request, CallContext context = default)
        => ValueTask.FromResult(new ReservationCheckAmountsQueryResponse(new List<ReservationCheckAmount>()));

    // One check per table asked for, numbered in order.
    public ValueTask<OpenReservationTableChecksCommandResponse> OpenReservationTableChecksAsync(OpenReservationTableChecksCommand request, CallContext context = default)
        => ValueTask.FromResult(new OpenReservationTableChecksCommandResponse((request.Tables ?? new()).Select((t, i) =>
            new ReservationTableCheckResult($"{request.IdempotencyKey}:{t.CoreTableId}".ToDeterministicGuid(), t.CoreTableId, i + 1, t.GuestCount)).ToList()));

    public ValueTask<GetReservationChecksQueryResponse> GetReservationChecksAsync(GetReservationChecksQuery request, CallContext context = default)
        => ValueTask.FromResult(new GetReservationChecksQueryResponse(new List<ReservationCheckSummary>()));

    // Nothing is kept on the checks here, so every check asked about is empty.
    public ValueTask<RemoveEmptyReservationTableChecksCommandResponse> RemoveEmptyReservationTableChecksAsync(RemoveEmptyReservationTableChecksCommand request, CallContext context = default)
        => ValueTask.FromResult(new RemoveEmptyReservationTableChecksCommandResponse(request.CheckIds ?? new(), new List<Guid>()));

    public ValueTask<PayReservationGiftCardCommandResponse> PayReservationGiftCardAsync(PayReservationGiftCardCommand request, CallContext context = default)
        => ValueTask.FromResult(new PayReservationGiftCardCommandResponse(request.IdempotencyKey.ToDeterministicGuid(), Guid.NewGuid(), Guid.NewGuid(),
            request.PaymentAmount, request.VisitCredit, null, 0));

    public ValueTask<BookingGiftCardValueResponse> GetBookingGiftCardValueAsync(BookingGiftCardValueQuery request, CallContext context = default)
        => new BookingGiftCardService().GetValueAsync(request, context);

    public ValueTask<ProtectReservationGiftProductsCommandResponse> ProtectReservationGiftProductsAsync(ProtectReservationGiftProductsCommand request, CallContext context = default)
        => ValueTask.FromResult(new ProtectReservationGiftProductsCommandResponse(request.IdempotencyKey.ToDeterministicGuid(), request.GiftCardId, DateTime.UtcNow.Ticks,
            (request.Products ?? new()).Select(p => new ReservationProtectedGiftProductLine(Guid.NewGuid(), p.GiftCardProductId, p.Quantity)).ToList()));
}

public class OrderService : IOrderService
{
    // No orders are kept here.
    public ValueTask<DetailOrderQueryResponse> GetOrderDetailAsync(DetailOrderQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailOrderQueryResponse());

    public ValueTask<DetailedListOrderQueryResponse> GetOrderDetailsByOutletIdAsync(DetailedListOrderQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailedListOrderQueryResponse { Items = new List<OrderModel>(), Meta = new PagedResponseMetadataModel { Offset = query.Offset } });

    public ValueTask<UnhandledInvoiceOrdersQueryResponse> GetInvoiceUnhandledOrdersAsync(UnhandledInvoiceOrdersQuery query, CallContext context = default)
        => ValueTask.FromResult(new UnhandledInvoiceOrdersQueryResponse { Items = new List<OrderModel>(), Meta = new PagedResponseMetadataModel { Offset = query.Offset } });

    // One empty day per day from the date asked for up to today.
    public ValueTask<RevenueQueryResponse> GetRevenueFromOrdersPerDayFromDateAsync(RevenueQuery query, CallContext context = default)
        => ValueTask.FromResult(new RevenueQueryResponse(Enumerable.Range(0, Math.Max(0, (DateTime.UtcNow.Date - query.FromDate.Date).Days) + 1)
            .Select(d => new RevenueModel(query.OutletId, query.FromDate.Date.AddDays(d).ToString("yyyy-MM-dd"), 0, 0, 0)).ToList()));
}

public class TenantService : ITenantService
{
    public ValueTask<GetTenantOutletCountsQueryResponse> GetTenantOutletCountsAsync(GetTenantOutletCountsQuery query, CallContext context = default)
        => ValueTask.FromResult(new GetTenantOutletCountsQueryResponse(new EntityCountsModel(), new EntityCountsModel(), DateTime.UtcNow.Date.AddDays(-query.Days), DateTime.UtcNow));

    public ValueTask<ListTenantsWithOutletsQueryResponse> ListTenantsWithOutletsAsync(ListTenantsWithOutletsQuery query, CallContext context = default)
        => ValueTask.FromResult(new ListTenantsWithOutletsQueryResponse(new List<TenantWithOutletModel>(), new PagedResponseMetadataModel { Offset = query.Offset }));
}
