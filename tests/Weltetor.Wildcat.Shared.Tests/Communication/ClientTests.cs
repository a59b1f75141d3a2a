/*
 * Each area gets one test. It builds that area's client with options pointing at the shared
 * in-process gRPC host, makes one call with this test's correlation id, and checks a response
 * field that reflects the request. AssertHeaders then looks up the call in the host's SeenCalls
 * log and checks its Authorization header. The last test starts the sample service with every
 * area's Communication host set to the same URL. It checks that the calls the sample makes
 * downstream all carry the X-Correlation-Id of the incoming request.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Weltetor.Wildcat.Shared.AuditLogs;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines;
using Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations;
using Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses;
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;
using Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications;
using Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Xunit;
using static Weltetor.Wildcat.Shared.Tests.Communication.GrpcStandInFixture;
using Comm = Weltetor.Wildcat.Shared.Communication;

namespace Weltetor.Wildcat.Shared.Tests.Communication;

/// <summary>One call per area through its real client against the stand-in.</summary>
public class ClientTests(GrpcStandInFixture standIn) : IClassFixture<GrpcStandInFixture>
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test has its own id. That lets the
    /// log filters pick out only this test's calls among those recorded by the shared fixture.
    /// </summary>
    private readonly Guid _correlationId = Guid.NewGuid();

    // The stand-in saw Basic credentials from the options and the caller's correlation id.
    private void AssertHeaders(string method)
    {
        // The method name is turned into a path suffix by removing "Async". For example,
        // "CreateDraftGiftCardAsync" matches a path ending in "/CreateDraftGiftCard". The name
        // passed is the gRPC operation name, which can differ from the client method name, as it
        // does for CreateDraftAsync.
        var call = standIn.Seen.Calls.Last(c => c.Path.EndsWith("/" + method.Replace("Async", "")) && c.CorrelationId == _correlationId.ToString());
        // Every test client is built with the same user name and password from Options, so every
        // call from these tests shows this one Authorization value.
        Assert.Equal("Basic dXNlcjpzZWNyZXQ=", call.Authorization);
    }

    [Fact]
    public async Task Archive_audit_logs()
    {
        var client = new SkatteverketReportClient(Options<Comm.Archive.ClientOptions>(standIn.Url), Logger);
        var outletId = Guid.NewGuid();
        var response = await client.GetAuditLogs(outletId, new List<Guid>(), DateTime.UtcNow.AddDays(-1), DateTime.UtcNow,
            new List<AuditLogTypes> { AuditLogTypes.CheckItemQuantityChanged }, null, null, 10, Correlation(_correlationId), default);
        // Exactly one entry is expected, and its OutletId must equal the requested outlet, which
        // shows the id reached the server.
        var entry = Assert.Single(response.Entries);
        Assert.Equal((AuditLogGroupTypes.Check, outletId), (entry.GroupType, entry.OutletId!.Value));
        AssertHeaders("GetAuditLogs");
    }

    [Fact]
    public async Task Card_gift_card_draft()
    {
        var client = new GiftCardClient(Options<Comm.Card.ClientOptions>(standIn.Url), Logger);
        // The number, amount and currency must all come back, so the Money value survives the
        // round trip with both parts intact.
        var response = await client.CreateDraftAsync(Guid.NewGuid(), "GC-1", CardNumberTypes.Manual, new Money(250m, "SEK"), Correlation(_correlationId), default);
        Assert.Equal(("GC-1", 250m, "SEK"), (response.GiftCard.GiftCardNumber, response.GiftCard.Amount.Amount, response.GiftCard.Amount.CurrencyCode));
        AssertHeaders("CreateDraftGiftCardAsync");
    }

    [Fact]
    public async Task Core_cuisine_lookup()
    {
        var client = new CuisineClient(Options<Comm.Core.ClientOptions>(standIn.Url), Logger);
        var id = Guid.NewGuid();
        var response = await client.LookupAsync(new[] { id }, Correlation(_correlationId), default);
        // The name is looked up by the requested id, and its text embeds that id. This shows the
        // id survived in both the key and the value.
        Assert.Equal($"Cuisine {id}", response.Names[id]);
        AssertHeaders("LookupAsync");
    }

    [Fact]
    public async Task Integration_errors()
    {
        // The call goes through the IIntegrationClient interface, so the interface's members are
        // tested, not just the class's.
        IIntegrationClient client = new IntegrationClient(Options<Comm.Integration.ClientOptions>(standIn.Url), Logger);
        var response = await client.ListIntegrationErrorsAsync(new ListIntegrationErrorsQuery(DateTime.UtcNow.AddDays(-1)), Correlation(_correlationId), default);
        // Only an empty list comes back, so this checks the request and the headers more than the
        // data.
        Assert.Empty(response.Items);
        AssertHeaders("ListIntegrationErrorsAsync");
    }

    [Fact]
    public async Task License_flagged()
    {
        var client = new LicenseClient(Options<Comm.License.ClientOptions>(standIn.Url), Logger);
        var tenantId = Guid.NewGuid();
        // The single tenant returned must be the one asked about.
        var response = await client.ListFlaggedLicensesAsync(new ListFlaggedLicensesQuery(new List<Guid> { tenantId }), Correlation(_correlationId), default);
        Assert.Equal(tenantId, Assert.Single(response.Tenants).TenantId);
        AssertHeaders("ListFlaggedLicensesAsync");
    }

    [Fact]
    public async Task Notification_sms()
    {
        var client = new SmsClient(Options<Comm.Notification.ClientOptions>(standIn.Url), Logger);
        // One optional argument is passed as null, so the call must still succeed without it.
        var response = await client.SendSmsAsync(Guid.NewGuid(), NotificationAggregateTypes.Order, Guid.NewGuid(), null,
            new TelephoneNumber("+46701234567"), "Your order is ready", "Weltetor", Correlation(_correlationId), default);
        Assert.True(response.Success);
        AssertHeaders("SendSmsAsync");
    }

    [Fact]
    public async Task Reservation_payment_reminder()
    {
        var client = new NotificationClient(Options<Comm.Reservation.ClientOptions>(standIn.Url), Logger);
        var query = new PaymentReminderEligibilityQuery(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), DateTime.UtcNow.AddDays(1), NotificationChannels.Email, "guest@example.com");
        // The query carries three ids, a date, a channel and an address. The host answers CanSend
        // as true.
        Assert.True((await client.GetPaymentReminderEligibilityAsync(query, Correlation(_correlationId), default)).CanSend);
        AssertHeaders("GetPaymentReminderEligibilityAsync");
    }

    [Fact]
    public async Task StarCloud_print()
    {
        var client = new StarCloudPrintClient(Options<Comm.StarCloud.ClientOptions>(standIn.Url), Logger);
        // A print with an empty Output list is enough to get a non-null reply.
        var prints = new List<PrintModel> { new() { Type = "receipt", Output = new List<OutputBaseModel>() } };
        Assert.NotNull(await client.CreateStarCloudPrintAsync(Guid.NewGuid(), Guid.NewGuid(), prints, Correlation(_correlationId), default));
        AssertHeaders("CreateStarCloudPrintAsync");
    }

    [Fact]
    public async Task User_company()
    {
        var client = new CompanyClient(Options<Comm.User.ClientOptions>(standIn.Url), Logger);
        // The city is checked to show the nested invoice address was carried as a whole, not only
        // the flat fields.
        var response = await client.CreateCompanyAsync(Guid.NewGuid(), "Acme AB", "556000-0000", new EmailAddress("invoice@acme.se"),
            new GeneralAddress("Storgatan 1", "11122", "Stockholm", "SE"), "SE", "acme.se", "+4681234567", null, null, null, false, Correlation(_correlationId), default);
        Assert.Equal(("Acme AB", "Stockholm"), (response.Company.CompanyName, response.Company.InvoiceAddress.City));
        AssertHeaders("CreateCompanyAsync");
    }

    [Fact]
    public async Task User_tenant_user()
    {
        var client = new TenantUserClient(Options<Comm.User.ClientOptions>(standIn.Url), Logger);
        Guid outletId = Guid.NewGuid(), groupId = Guid.NewGuid();
        // PermissionModel is built as (outletId, groupId). The assertion below checks that the two
        // land in OutletId and PermissionGroupId and are not swapped.
        var response = await client.CreateTenantUserAsync(Guid.NewGuid(), "Ada", "Lovelace", "ada@acme.se", "secret", "19151210-0000", false,
            new List<PermissionModel> { new(outletId, groupId) }, new List<AuthenticationModel>(), null, null, Correlation(_correlationId), default);
        var group = Assert.Single(response.TenantUser.PermissionGroups);
        Assert.Equal(("ada@acme.se", groupId, outletId), (response.TenantUser.Email.ToString(), group.PermissionGroupId, group.OutletId!.Value));
        AssertHeaders("CreateTenantUserAsync");
    }

    [Fact]
    public async Task Voucher_create_through_the_interface_keeps_the_ids_apart()
    {
        IVoucherBasesClient client = new VoucherBasesClient(Options<Comm.Voucher.ClientOptions>(standIn.Url), Logger);
        Guid outletId = Guid.NewGuid(), voucherBasisId = Guid.NewGuid();
        // The basis id comes before the outlet id. With two distinct random ids, a swap anywhere
        // along the path would fail the assertion below.
        var response = await client.CreateVoucher(voucherBasisId, outletId, Correlation(_correlationId), default);
        Assert.Equal((outletId, voucherBasisId), (response.Voucher.OutletId, response.Voucher.BasisId!.Value));
        AssertHeaders("CreateVoucher");
    }

    [Fact]
    public async Task Sample_request_correlation_id_goes_on_with_every_call()
    {
        string[] areas = ["Archive", "Card", "Core", "Integration", "License", "Notification", "Reservation", "StarCloud", "User", "Voucher"];
        // Every area's Host key points at the same in-process gRPC host, so any downstream call
        // the sample makes is recorded in SeenCalls. Disposing the factory at the end of the test
        // stops the sample.
        await using var sample = new SampleServiceFactory(builder => builder.ConfigureAppConfiguration(config =>
            config.AddInMemoryCollection(areas.ToDictionary(area => $"Communication:{area}:Host", _ => (string?)standIn.Url))));
        var request = new HttpRequestMessage(HttpMethod.Get, "/communication");
        request.Headers.Add("X-Correlation-Id", _correlationId.ToString());
        (await sample.CreateClient().SendAsync(request)).EnsureSuccessStatusCode();

        // The sample signs in with its own credentials, the other tests with user/secret.
        var sampleCalls = standIn.Seen.Calls.Where(c => c.Authorization != "Basic dXNlcjpzZWNyZXQ=").ToList();
        // Without this check, Assert.All would pass on an empty list even if the sample made no
        // calls.
        Assert.NotEmpty(sampleCalls);
        Assert.All(sampleCalls, call => Assert.Equal(_correlationId.ToString(), call.CorrelationId));
    }
}
