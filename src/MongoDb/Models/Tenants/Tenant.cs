/*
 * Holds a tenant's configuration in the MongoDB collection "Tenant" at version "1.2": identity and
 * timestamps, currency and type, feature flags, pre-order behaviour, a set of email template ids,
 * webhook settings and a country code. The constructor copies each argument into a get-only
 * property in one pass, with no validation, defaults or cross-checks. An instance is therefore
 * immutable after construction, except for ArchiveMetadata. System.Text.Json deserializes through
 * that constructor.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Tenants;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Tenant", Version = "1.2")]
public class Tenant : IArchiveModel
{
    /// <summary>
    /// This is the class's only constructor. System.Text.Json binds each parameter to the property
    /// of the same name, ignoring case, and fails when a parameter has no matching property, so
    /// adding or renaming a setting means changing the parameter and the property together. Only
    /// the System.Text.Json attribute is present here, whereas Template and Wallet also carry the
    /// Newtonsoft.Json one.
    /// </summary>
    [JsonConstructor]
    public Tenant(
        Guid id,
        DateTime created,
        DateTime modified,
        string name,
        CurrencyCode currency,
        ShareableTypes shareableTypes,
        TenantTypes type,
        DateTime? disabled,
        DateTime? deleted,
        bool hasFlexibleTaxRate,
        bool useCentralControlUnit,
        string? orderReceiptEmailTemplateId,
        string? paymentFailedEmailTemplateId,
        string? refundSuccessEmailTemplateId,
        string? orderReceiptCopyEmailTemplateId,
        string? invoicingIntegrationFailedEmailTemplateId,
        string? invoicingIntegrationFailedSupportEmailTemplateId,
        string? automateZReportEmailEmailTemplateId,
        string? companyOrderWebInvoicingPendingEmailTemplateId,
        string? companyOrderWebInvoicingApprovedEmailTemplateId,
        string? revenueSummaryEmailEmailTemplateId,
        string? giftCardShareEmailTemplateId,
        string? customerWelcomeEmailTemplateId,
        string? companyMemberInvitationEmailTemplateId,
        string? preOrderLinkEmailTemplateId,
        string? groupPreOrderApprovedEmailTemplateId,
        string? groupPreOrderCanceledEmailTemplateId,
        bool isAvailableForStressTest,
        int? preOrderMaximumAttendeeCount,
        bool automaticallySendPreOrderLinksToHost,
        bool automaticallyConfirmPreOrders,
        bool automaticallyAcceptPreOrders,
        string? customAOWUrl,
        string? woltIntegrationWebhookClientSecret,
        string? woltIntegrationWebhookId,
        string? identityEmailVerificationEmailTemplateId,
        string? deliverByOutletReminderEmailEmailTemplateId,
        string? webhookFailedEmailTemplateId,
        bool disableTabTechReceiptSending,
        bool disableKwickReceiptSending,
        string? countryCode)
    {
        // Each assignment is independent of the others, so their order has no effect; nothing is
        // trimmed, normalised or rejected.
        Id = id;
        Created = created;
        Modified = modified;
        Name = name;
        Currency = currency;
        ShareableTypes = shareableTypes;
        Type = type;
        // Disabled and Deleted are separate nullable timestamps, and this class offers no derived
        // flag for either, unlike Wallet's IsDeleted.
        Disabled = disabled;
        Deleted = deleted;
        HasFlexibleTaxRate = hasFlexibleTaxRate;
        UseCentralControlUnit = useCentralControlUnit;
        // Each email template id, here and further down, is a nullable string rather than a Guid
        // and is stored as given, so null, empty and any other text all pass through.
        OrderReceiptEmailTemplateId = orderReceiptEmailTemplateId;
        PaymentFailedEmailTemplateId = paymentFailedEmailTemplateId;
        RefundSuccessEmailTemplateId = refundSuccessEmailTemplateId;
        OrderReceiptCopyEmailTemplateId = orderReceiptCopyEmailTemplateId;
        InvoicingIntegrationFailedEmailTemplateId = invoicingIntegrationFailedEmailTemplateId;
        InvoicingIntegrationFailedSupportEmailTemplateId = invoicingIntegrationFailedSupportEmailTemplateId;
        AutomateZReportEmailEmailTemplateId = automateZReportEmailEmailTemplateId;
        CompanyOrderWebInvoicingPendingEmailTemplateId = companyOrderWebInvoicingPendingEmailTemplateId;
        CompanyOrderWebInvoicingApprovedEmailTemplateId = companyOrderWebInvoicingApprovedEmailTemplateId;
        RevenueSummaryEmailEmailTemplateId = revenueSummaryEmailEmailTemplateId;
        GiftCardShareEmailTemplateId = giftCardShareEmailTemplateId;
        CustomerWelcomeEmailTemplateId = customerWelcomeEmailTemplateId;
        CompanyMemberInvitationEmailTemplateId = companyMemberInvitationEmailTemplateId;
        PreOrderLinkEmailTemplateId = preOrderLinkEmailTemplateId;
        GroupPreOrderApprovedEmailTemplateId = groupPreOrderApprovedEmailTemplateId;
        GroupPreOrderCanceledEmailTemplateId = groupPreOrderCanceledEmailTemplateId;
        IsAvailableForStressTest = isAvailableForStressTest;
        // Nullable, so an absent limit stays distinct from 0; no range check is made, so a
        // negative count is kept exactly as passed.
        PreOrderMaximumAttendeeCount = preOrderMaximumAttendeeCount;
        // These three pre-order flags are stored independently; nothing here stops, for instance,
        // confirmation being on while acceptance is off.
        AutomaticallySendPreOrderLinksToHost = automaticallySendPreOrderLinksToHost;
        AutomaticallyConfirmPreOrders = automaticallyConfirmPreOrders;
        AutomaticallyAcceptPreOrders = automaticallyAcceptPreOrders;
        CustomAOWUrl = customAOWUrl;
        // Kept as a plain nullable string next to its webhook id; nothing in this class treats it
        // differently from the other settings.
        WoltIntegrationWebhookClientSecret = woltIntegrationWebhookClientSecret;
        WoltIntegrationWebhookId = woltIntegrationWebhookId;
        IdentityEmailVerificationEmailTemplateId = identityEmailVerificationEmailTemplateId;
        DeliverByOutletReminderEmailEmailTemplateId = deliverByOutletReminderEmailEmailTemplateId;
        WebhookFailedEmailTemplateId = webhookFailedEmailTemplateId;
        DisableTabTechReceiptSending = disableTabTechReceiptSending;
        DisableKwickReceiptSending = disableKwickReceiptSending;
        // A plain nullable string, unlike Currency, which uses the CurrencyCode value object; no
        // format is enforced.
        CountryCode = countryCode;
    }

    public Guid Id { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    public string Name { get; }

    public CurrencyCode Currency { get; }

    public ShareableTypes ShareableTypes { get; }

    public TenantTypes Type { get; }

    public DateTime? Disabled { get; }

    public DateTime? Deleted { get; }

    public bool HasFlexibleTaxRate { get; }

    public bool UseCentralControlUnit { get; }

    public string? OrderReceiptEmailTemplateId { get; }

    public string? PaymentFailedEmailTemplateId { get; }
    
    public string? RefundSuccessEmailTemplateId { get; }
    
    public string? OrderReceiptCopyEmailTemplateId { get; }
    
    public string? InvoicingIntegrationFailedEmailTemplateId { get; }
    
    public string? InvoicingIntegrationFailedSupportEmailTemplateId { get; }
    
    public string? AutomateZReportEmailEmailTemplateId { get; }
    
    public string? CompanyOrderWebInvoicingPendingEmailTemplateId { get; }
    
    public string? CompanyOrderWebInvoicingApprovedEmailTemplateId { get; }
    
    public string? RevenueSummaryEmailEmailTemplateId { get; }
    
    public string? GiftCardShareEmailTemplateId { get; }
    
    public string? CustomerWelcomeEmailTemplateId { get; }
    
    public string? CompanyMemberInvitationEmailTemplateId { get; }
    
    public string? PreOrderLinkEmailTemplateId { get; }
    
    public string? GroupPreOrderApprovedEmailTemplateId { get; }
    
    public string? GroupPreOrderCanceledEmailTemplateId { get; }

    public bool IsAvailableForStressTest { get; }

    public int? PreOrderMaximumAttendeeCount { get; }

    public bool AutomaticallySendPreOrderLinksToHost { get; }

    public bool AutomaticallyConfirmPreOrders { get; }

    public bool AutomaticallyAcceptPreOrders { get; }

    public string? CustomAOWUrl { get; }

    public string? WoltIntegrationWebhookClientSecret { get; }

    public string? WoltIntegrationWebhookId { get; }

    public string? IdentityEmailVerificationEmailTemplateId { get; }

    public string? DeliverByOutletReminderEmailEmailTemplateId { get; }

    public string? WebhookFailedEmailTemplateId { get; }

    public bool DisableTabTechReceiptSending { get; }

    public bool DisableKwickReceiptSending { get; }

    public string? CountryCode { get; }

    /// <summary>
    /// The only property with a setter and the only one not taken by the constructor, so it is null
    /// after construction until assigned.
    /// </summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
