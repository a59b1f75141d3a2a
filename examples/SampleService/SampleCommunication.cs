/*
 * Binds each back-end area's client options from its own subsection of "Communication" and
 * registers one singleton client per service interface. GET /communication then resolves every
 * client, calls one method on each with fresh ids and fixed sample values, and returns a JSON
 * object with one entry per client: either what it returned or the exception's type and message.
 * Clients are resolved only when the endpoint runs, so AddSampleCommunication has to be called on
 * the builder first. A missing registration shows up as an error in its own entry and does not
 * fail the request.
 */
using Weltetor.Wildcat.Shared.AuditLogs;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards;
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients.VirtualPoses;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationChecks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;
using Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses;
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;
using Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.ValueObjects;
using Comm = Weltetor.Wildcat.Shared.Communication;

/// <summary>
/// The gRPC clients to the other back-end services: options per area from "Communication:&lt;Area&gt;"
/// (pointing at the gRPC stand-in in stubs/GrpcStandIn), each client a singleton.
/// </summary>
public static class SampleCommunication
{
    /// <summary>
    /// Each Configure binds options from one configuration subsection; the clients registered below
    /// read those options. An absent subsection binds nothing, and that area's options keep their
    /// defaults.
    /// </summary>
    public static void AddSampleCommunication(this WebApplicationBuilder b)
    {
        var s = b.Services;
        // Every area is read below this one section, for example "Communication:Core" for the Core
        // clients.
        var c = b.Configuration.GetSection("Communication");
        s.Configure<Comm.Archive.ClientOptions>(c.GetSection("Archive"));
        s.Configure<Comm.Card.ClientOptions>(c.GetSection("Card"));
        s.Configure<Comm.Core.ClientOptions>(c.GetSection("Core"));
        s.Configure<Comm.Integration.ClientOptions>(c.GetSection("Integration"));
        s.Configure<Comm.License.ClientOptions>(c.GetSection("License"));
        s.Configure<Comm.Notification.ClientOptions>(c.GetSection("Notification"));
        s.Configure<Comm.Reservation.ClientOptions>(c.GetSection("Reservation"));
        s.Configure<Comm.StarCloud.ClientOptions>(c.GetSection("StarCloud"));
        s.Configure<Comm.User.ClientOptions>(c.GetSection("User"));
        s.Configure<Comm.Voucher.ClientOptions>(c.GetSection("Voucher"));

        // As singletons, one instance per container serves every request and every caller of the
        // endpoint below.
        s.AddSingleton<ISaftReportClient, SaftReportClient>();
        s.AddSingleton<ISkatteverketReportClient, SkatteverketReportClient>();
        s.AddSingleton<IBookingGiftCardClient, BookingGiftCardClient>();
        s.AddSingleton<IGiftCardClient, GiftCardClient>();
        s.AddSingleton<IWalletClient, WalletClient>();
        s.AddSingleton<IAccountClient, AccountClient>();
        s.AddSingleton<IAdyenIntegrationClient, AdyenIntegrationClient>();
        s.AddSingleton<ICuisineClient, CuisineClient>();
        s.AddSingleton<IImageClient, ImageClient>();
        // Core and Integration both define an IIntegrationClient, so both registrations use full
        // namespaces to keep the two interfaces apart.
        s.AddSingleton<Comm.Core.V1.Integrations.IIntegrationClient, Comm.Core.V1.Integrations.IntegrationClient>();
        s.AddSingleton<IVirtualPosClient, VirtualPosClient>();
        s.AddSingleton<IOutletServiceClient, OutletServiceClient>();
        s.AddSingleton<IReservationCheckoutClient, ReservationCheckoutClient>();
        s.AddSingleton<ICheckClient, CheckClient>();
        s.AddSingleton<IOrderClient, OrderClient>();
        s.AddSingleton<ITenantClient, TenantClient>();
        // This is the Integration area's IIntegrationClient, a separate service type from the Core
        // one above; registering one does not replace the other.
        s.AddSingleton<Comm.Integration.V1.Integrations.IIntegrationClient, Comm.Integration.V1.Integrations.IntegrationClient>();
        s.AddSingleton<ILicenseClient, LicenseClient>();
        s.AddSingleton<ISmsClient, SmsClient>();
        s.AddSingleton<INotificationClient, NotificationClient>();
        s.AddSingleton<IStarCloudPrintClient, StarCloudPrintClient>();
        s.AddSingleton<ICompanyClient, CompanyClient>();
        s.AddSingleton<ICustomerClient, CustomerClient>();
        s.AddSingleton<ITenantUserClient, TenantUserClient>();
        s.AddSingleton<IVoucherBasesClient, VoucherBasesClient>();
    }

    /// <summary>GET /communication calls every client once and shows what each answered (or how it failed).</summary>
    public static void UseSampleCommunication(this WebApplication app)
    {
        // Takes the service provider and not each client as a parameter. A client that cannot be
        // resolved then fails only its own call inside the try below, not the whole request.
        app.MapGet("/communication", async (IServiceProvider sp, IXCorrelationIdProvider x, CancellationToken ct) =>
        {
            // GetRequiredService throws when T is not registered. The throw happens inside a
            // call's delegate, so the loop catches it and records it under that call's name.
            T C<T>() where T : notnull => sp.GetRequiredService<T>();
            // Fresh ids on every request, so the calls point at no stored data. Within one
            // request, all calls share the same tenant, outlet and id values.
            Guid tenant = Guid.NewGuid(), outlet = Guid.NewGuid(), id = Guid.NewGuid();
            // Holds delegates, not started tasks: nothing runs until the loop invokes each one.
            // Calls whose method returns no value, such as coreIntegration and virtualPos, return
            // "done" so every entry has an object. The time-window calls use the last day, from
            // now minus one day to now. The order call instead passes a single point two days
            // back.
            var calls = new Dictionary<string, Func<Task<object?>>>
            {
                ["saft"] = async () => await C<ISaftReportClient>().GetSaftEvents(outlet, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow, x, ct),
                ["skatteverket"] = async () => await C<ISkatteverketReportClient>().GetAuditLogs(outlet, new List<Guid>(), DateTime.UtcNow.AddDays(-1), DateTime.UtcNow, new List<AuditLogTypes> { AuditLogTypes.CheckItemQuantityChanged }, null, null, 10, x, ct),
                ["bookingGiftCard"] = async () => await C<IBookingGiftCardClient>().GetValueAsync(new BookingGiftCardValueQuery(tenant, outlet, "GC-1"), x, ct),
                ["giftCard"] = async () => await C<IGiftCardClient>().CreateDraftAsync(outlet, "GC-1", CardNumberTypes.Manual, new Money(100m, "SEK"), x, ct),
                ["wallet"] = async () => await C<IWalletClient>().CreateDraftAsync(outlet, "W-1", WalletNumberTypes.Virtual, x, ct),
                ["account"] = async () => await C<IAccountClient>().ConvertAccountNumbers(tenant, new List<string> { "1930" }, x, ct),
                ["adyenIntegration"] = async () => await C<IAdyenIntegrationClient>().GetCardDetailAsync(tenant, outlet, id, x, ct),
                ["cuisine"] = async () => await C<ICuisineClient>().LookupAsync(new[] { id }, x, ct),
                ["image"] = async () => await C<IImageClient>().GetEntityImageDetailsAsync(new DetailEntityImagesQuery(Comm.Core.V1.Images.V0.MediaEntityTypes.Product), x, ct),
                ["coreIntegration"] = async () => { await C<Comm.Core.V1.Integrations.IIntegrationClient>().UpdateAccountingDetailsAsync(IntegrationTypes.Fortnox, tenant, outlet, new(), new(), new(), new(), x, ct); return "done"; },
                ["virtualPos"] = async () => { await C<IVirtualPosClient>().AssignLicenseCommandAsync(id, Guid.NewGuid(), x, ct); return "done"; },
                ["outlet"] = async () => await C<IOutletServiceClient>().GetOutletOperationsSummaryAsync(new GetOutletOperationsSummaryQuery(new List<Guid> { outlet }), x, ct),
                ["reservationCheckout"] = async () => await C<IReservationCheckoutClient>().CreateAsync(outlet, tenant, id, "SEK", 200m, 50m, null, null, null, "sv", Guid.NewGuid().ToString(), x, ct),
                ["check"] = async () => await C<ICheckClient>().GetReservationChecksAsync(new GetReservationChecksQuery(tenant, outlet, id), x, ct),
                ["order"] = async () => await C<IOrderClient>().GetRevenueAsync(outlet, DateTime.UtcNow.AddDays(-2), x, ct),
                ["tenant"] = async () => await C<ITenantClient>().GetTenantOutletCountsAsync(new GetTenantOutletCountsQuery(7), x, ct),
                ["integration"] = async () => await C<Comm.Integration.V1.Integrations.IIntegrationClient>().ListIntegrationErrorsAsync(new ListIntegrationErrorsQuery(DateTime.UtcNow.AddDays(-1)), x, ct),
                ["license"] = async () => await C<ILicenseClient>().ListFlaggedLicensesAsync(new ListFlaggedLicensesQuery(new List<Guid> { tenant }), x, ct),
                ["sms"] = async () => await C<ISmsClient>().SendSmsAsync(outlet, NotificationAggregateTypes.Order, id, null, new TelephoneNumber("+46701234567"), "Your order is ready", "Sample", x, ct),
                ["reservationNotification"] = async () => await C<INotificationClient>().GetPaymentReminderEligibilityAsync(new PaymentReminderEligibilityQuery(tenant, outlet, id, DateTime.UtcNow.AddDays(1), NotificationChannels.Sms, "+46701234567"), x, ct),
                ["starCloudPrint"] = async () => await C<IStarCloudPrintClient>().CreateStarCloudPrintAsync(outlet, id, new List<PrintModel> { new() { Type = "receipt" } }, x, ct),
                ["company"] = async () => await C<ICompanyClient>().CreateCompanyAsync(tenant, "Sample AB", "556000-0000", new EmailAddress("invoice@sample.se"), new GeneralAddress("Storgatan 1", "11122", "Stockholm", "SE"), "SE", "sample.se", "+4681234567", null, null, null, false, x, ct),
                ["customer"] = async () => await C<ICustomerClient>().CreateCustomerAsync("Ada", "Lovelace", "ada@sample.se", "sv", "+46701234567", null, false, x, ct),
                ["tenantUser"] = async () => await C<ITenantUserClient>().CreateTenantUserAsync(tenant, "Ada", "Lovelace", "ada@sample.se", "secret", "19151210-0000", false, new List<PermissionModel> { new(outlet, id) }, new List<AuthenticationModel>(), null, null, x, ct),
                ["voucherBases"] = async () => await C<IVoucherBasesClient>().CreateVoucher(id, outlet, x, ct),
            };
            // Filled under the same names as calls. Each call yields exactly one entry, either a
            // result or an error string.
            var results = new Dictionary<string, object?>();
            // The calls are awaited one after another, not in parallel. A slow or hanging client
            // delays every later call, and the request's total time is the sum of all the calls.
            foreach (var (name, call) in calls)
            {
                // Catches any exception, including a cancellation when ct fires, and stores it as
                // "TypeName: message". So a call that times out with a TaskCanceledException is
                // recorded as that, and the loop moves on to the next client.
                try { results[name] = await call(); }
                catch (Exception e) { results[name] = $"{e.GetType().Name}: {e.Message}"; }
            }
            // A call that returned null appears as a null value in the JSON.
            return Results.Json(results);
        });
    }
}
