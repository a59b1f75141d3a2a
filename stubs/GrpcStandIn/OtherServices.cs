// Stand-in for the integration, licence, notification, reservation, StarCloud, user and voucher
// services' contracts.
using ProtoBuf.Grpc;
using Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses;
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;
using Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms;
using Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms.V0.Commands.Send;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.AddOrUpdateIntegration;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.AssignGuestGroup;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.DetailListByTenant;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateVoucher;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.ClientDetailList;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Detail;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailList;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailSalesStartDate;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Draft;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DraftVoucherSales;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.SlimList;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Summation.PaymentMethod;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace GrpcStandIn;

public class IntegrationService : Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.IIntegrationService
{
    // No integration has failed here.
    public ValueTask<ListIntegrationErrorsQueryResponse> ListIntegrationErrorsAsync(ListIntegrationErrorsQuery query, CallContext context = default)
        => ValueTask.FromResult(new ListIntegrationErrorsQueryResponse(new List<IntegrationErrorSummaryModel>()));
}

public class LicenseService : ILicenseService
{
    // Each tenant asked about, with nothing flagged.
    public ValueTask<ListFlaggedLicensesQueryResponse> ListFlaggedLicensesAsync(ListFlaggedLicensesQuery query, CallContext context = default)
        => ValueTask.FromResult(new ListFlaggedLicensesQueryResponse(
            (query.TenantIds ?? new()).Select(id => new TenantFlaggedLicensesModel { TenantId = id, Counts = new FlaggedLicenseCountsModel(), Outlets = new List<OutletFlaggedLicensesModel>() }).ToList(),
            new List<FlaggedLicenseModel>(), DateTime.UtcNow));
}

public class SmsService : ISmsService
{
    // Sent when there is a number and a text to send.
    public ValueTask<SendSmsCommandResponse> SendSmsAsync(SendSmsCommand command, CallContext context = default)
        => ValueTask.FromResult(new SendSmsCommandResponse(command.TelephoneNumber != null && !string.IsNullOrEmpty(command.MessageBody)));
}

public class NotificationService : INotificationService
{
    // A reminder may go out while the payment is not yet due and there is someone to send it to.
    public ValueTask<PaymentReminderEligibilityQueryResponse> GetPaymentReminderEligibilityAsync(PaymentReminderEligibilityQuery query, CallContext context = default)
        => ValueTask.FromResult(new PaymentReminderEligibilityQueryResponse(query.PaymentDueAt > DateTime.UtcNow && !string.IsNullOrEmpty(query.Recipient)));
}

public class StarCloudPrintService : IStarCloudPrintService
{
    public ValueTask<CreateStarCloudPrintCommandResponse> CreateStarCloudPrintAsync(CreateStarCloudPrintCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateStarCloudPrintCommandResponse());
}

public class CompanyService : ICompanyService
{
    public ValueTask<CreateCompanyCommandResponse> CreateCompanyAsync(CreateCompanyCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateCompanyCommandResponse(new CompanyModel($"{command.TenantId}:{command.BusinessNumber}".ToDeterministicGuid(),
            command.Name, command.BusinessNumber, command.CompanyAddress, command.InvoiceEmail?.ToString())));

    public ValueTask<AddOrUpdateIntegrationCommandResponse> AddOrUpdateIntegrationAsync(AddOrUpdateIntegrationCommand command, CallContext context = default)
        => ValueTask.FromResult(new AddOrUpdateIntegrationCommandResponse(new CompanyIntegrationModel(command.IntegrationId, command.ExternalCompanyId, command.IntegrationType)));
}

public class CustomerService : ICustomerService
{
    public ValueTask<CreateCustomerCommandResponse> CreateCustomerAsync(CreateCustomerCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateCustomerCommandResponse(new CustomerModel(command.Email.ToDeterministicGuid(), DateTime.UtcNow, Guid.Empty,
            command.FirstName, command.LastName, command.Email, default, default, command.TelephoneNumber, command.LanguageCode, false, false,
            new List<CustomerAddressModel>(), new List<CustomerMessagingProviderModel>(), new List<CustomerSaleAllTimeModel>(), new List<CustomerGuestGroupModel>())));

    public ValueTask<AssignCustomerGuestGroupCommandResponse> AssignCustomerGuestGroupAsync(AssignCustomerGuestGroupCommand command, CallContext context = default)
        => ValueTask.FromResult(new AssignCustomerGuestGroupCommandResponse());

    // No customers are kept here.
    public ValueTask<DetailListCustomersByTenantIdQueryResponse> DetailListCustomersByTenantIdAsync(DetailListCustomersByTenantIdQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailListCustomersByTenantIdQueryResponse(new List<CustomerModel>(), new PagedResponseMetadataModel { Offset = query.Offset }));
}

public class TenantUserService : ITenantUserService
{
    // The user as asked for: its permissions become permission groups, its authentications are kept.
    public ValueTask<CreateTenantUserCommandResponse> CreateTenantUserAsync(CreateTenantUserCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateTenantUserCommandResponse(new TenantUserModel($"{command.TenantId}:{command.Email}".ToDeterministicGuid(), command.TenantId,
            DateTime.UtcNow, DateTime.UtcNow, null, new EmailAddress(command.Email), new PersonalName(command.FirstName, command.LastName), command.SSN,
            command.ReceiveBroadcastEmails, false, command.IntegrationId, command.IntegrationType, null, null,
            (command.Authentications ?? new()).Select(a => new TenantUserAuthenticationModel(Guid.NewGuid(), a.AuthenticationType, a.Authentication, DateTime.UtcNow, DateTime.UtcNow)).ToList(),
            new List<TenantUserOutletModel>(),
            (command.Permissions ?? new()).Select(p => new TenantUserPermissionGroupModel(Guid.NewGuid(), p.PermissionGroupId, p.OutletId, DateTime.UtcNow, DateTime.UtcNow)).ToList(),
            new List<TenantUserProductFavouriteModel>(), false)));
}

public class VoucherBasesService : IVoucherBasesService
{
    // No voucher bases are kept here: lists are empty and a voucher is built only from its ids.
    public ValueTask<DetailListVoucherBasisQueryResponse> GetVoucherBases(DetailListVoucherBasisQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailListVoucherBasisQueryResponse(new List<VoucherBasisModel>()));

    public ValueTask<ClientDetailListVoucherBasisQueryResponse> GetClientVoucherBases(ClientDetailListVoucherBasisQuery query, CallContext context = default)
        => ValueTask.FromResult(new ClientDetailListVoucherBasisQueryResponse(new List<VoucherBasisModel>()));

    public ValueTask<DetailVoucherBasisQueryResponse> GetVoucherBasis(DetailVoucherBasisQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailVoucherBasisQueryResponse(null));

    public ValueTask<SlimListVoucherBasisQueryResponse> GetSlimVoucherBases(SlimListVoucherBasisQuery query, CallContext context = default)
        => ValueTask.FromResult(new SlimListVoucherBasisQueryResponse(new List<VoucherBasisSlimModel>()));

    public ValueTask<DraftVoucherBasisQueryResponse> GetDraftVoucherBasis(DraftVoucherBasisQuery query, CallContext context = default)
        => ValueTask.FromResult(new DraftVoucherBasisQueryResponse(null));

    public ValueTask<DraftVoucherSalesQueryResponse> AnyDraftVoucherSales(DraftVoucherSalesQuery query, CallContext context = default)
        => ValueTask.FromResult(new DraftVoucherSalesQueryResponse(false));

    public ValueTask<CreateVoucherCommandResponse> CreateVoucher(CreateVoucherCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateVoucherCommandResponse(new VoucherDetailModel($"{command.OutletId}:{command.VoucherBasisId}".ToDeterministicGuid(),
            DateTime.UtcNow, DateTime.UtcNow, command.OutletId, null, null, null, command.VoucherBasisId, null, null, null, null, null, null, null, null,
            new List<VoucherItemDetailModel>())));

    public ValueTask<CreateSettlementReportVoucherCommandResponse> CreateSettlementReportVoucher(CreateSettlementReportVoucherCommand command, CallContext context = default)
        => ValueTask.FromResult(new CreateSettlementReportVoucherCommandResponse(new VoucherSlimModel(DateTime.UtcNow, command.SettlementReportId.ToString(), null, null,
            new List<VoucherItemSlimModel>())));

    public ValueTask<DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(DetailSalesStartDateQuery query, CallContext context = default)
        => ValueTask.FromResult(new DetailSalesStartDateResponse(null));

    public ValueTask<PaymentMethodSummationQueryResponse> GetPaymentMethodSummation(PaymentMethodSummationQuery query, CallContext context = default)
        => ValueTask.FromResult(new PaymentMethodSummationQueryResponse(new List<PaymentMethodSummationModel>()));
}
