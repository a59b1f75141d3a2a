/*
 * Queue message holding a tenant's settings. These cover identity and timestamps, currency,
 * sharing and tenant type, optional disable and delete times, feature flags, pre-order options,
 * integration values and a long run of email template ids stored as strings. The 40-parameter
 * constructor assigns all but two properties. The empty constructor lets protobuf build an
 * instance and fill properties by tag, and any field absent from a message keeps its initializer.
 * GetDtoVersion reports 1.13.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Tenants;

[ProtoContract]
public class Tenant : IMessageQueueDto
{
  /// <summary>
  /// Parameter order differs from tag order: the identity-verification and deliver-by-outlet
  /// template ids come before the stress-test and pre-order values here, yet carry tags 37 and 38.
  /// Long runs of neighbouring parameters share the string or bool type, so a swapped argument
  /// compiles silently, and named arguments guard against that.
  /// </summary>
  public Tenant(Guid id, DateTime created, DateTime modified, string name, CurrencyCode currency, ShareableTypes shareableTypes,
    TenantTypes type, DateTime? disabled, DateTime? deleted, bool hasFlexibleTaxRate, bool useCentralControlUnit, string orderReceiptEmailTemplateId, string paymentFailedEmailTemplateId,
    string refundSuccessEmailTemplateId, string orderReceiptCopyEmailTemplateId, string invoicingIntegrationFailedEmailTemplateId, string invoicingIntegrationFailedSupportEmailTemplateId,
    string automateZReportEmailEmailTemplateId, string companyOrderWebInvoicingPendingEmailTemplateId, string companyOrderWebInvoicingApprovedEmailTemplateId, string revenueSummaryEmailEmailTemplateId,
    string giftCardShareEmailTemplateId, string customerWelcomeEmailTemplateId, string companyMemberInvitationEmailTemplateId, string preOrderLinkEmailTemplateId, string groupPreOrderApprovedEmailTemplateId,
    string groupPreOrderCanceledEmailTemplateId, string identityEmailVerificationEmailTemplateId, string deliverByOutletReminderEmailEmailTemplateId, bool isAvailableForStressTest, int? preOrderMaximumAttendeeCount, bool automaticallySendPreOrderLinksToHost, bool automaticallyConfirmPreOrders, bool automaticallyAcceptPreOrders, 
    string customAOWUrl, string woltIntegrationWebhookClientSecret, string woltIntegrationWebhookId, string webhookFailedEmailTemplateId, bool disableTabTechReceiptSending, bool disableKwickReceiptSending)
  {
    Id = id;
    Created = created;
    Modified = modified;
    Name = name;
    Currency = currency;
    ShareableTypes = shareableTypes;
    Type = type;
    Disabled = disabled;
    Deleted = deleted;
    HasFlexibleTaxRate = hasFlexibleTaxRate;
    UseCentralControlUnit = useCentralControlUnit;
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
    IdentityEmailVerificationEmailTemplateId = identityEmailVerificationEmailTemplateId;
    DeliverByOutletReminderEmailEmailTemplateId = deliverByOutletReminderEmailEmailTemplateId;
    IsAvailableForStressTest = isAvailableForStressTest;
    PreOrderMaximumAttendeeCount = preOrderMaximumAttendeeCount;
    AutomaticallySendPreOrderLinksToHost = automaticallySendPreOrderLinksToHost;
    AutomaticallyConfirmPreOrders = automaticallyConfirmPreOrders;
    AutomaticallyAcceptPreOrders = automaticallyAcceptPreOrders;
    CustomAOWUrl = customAOWUrl;
    WoltIntegrationWebhookClientSecret = woltIntegrationWebhookClientSecret;
    WoltIntegrationWebhookId = woltIntegrationWebhookId;
    WebhookFailedEmailTemplateId = webhookFailedEmailTemplateId;
    DisableTabTechReceiptSending = disableTabTechReceiptSending;
    DisableKwickReceiptSending = disableKwickReceiptSending;
  }

  /// <summary>
  /// Used by protobuf. Properties keep their initializers, so strings start empty, flags false and
  /// the nullable values null.
  /// </summary>
  public Tenant()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }

  [ProtoMember(2)]
  public DateTime Created { get; set; }

  [ProtoMember(3)]
  public DateTime Modified { get; set; }

  [ProtoMember(4)]
  public string Name { get; set; } = "";

  [ProtoMember(5)]
  public CurrencyCode Currency { get; set; }

  [ProtoMember(6)]
  public ShareableTypes ShareableTypes { get; set; } 

  [ProtoMember(7)]
  public TenantTypes Type { get; set; }

  [ProtoMember(8)]
  public DateTime? Disabled { get; set; }

  [ProtoMember(9)]
  public DateTime? Deleted { get; set; }

  [ProtoMember(10)]
  public bool HasFlexibleTaxRate { get; set; }

  [ProtoMember(11)]
  public bool UseCentralControlUnit { get; set; }

  /// <summary>
  /// Each email template id is a string that defaults to empty. A message that omits one therefore
  /// yields an empty string, not null, after deserialization.
  /// </summary>
  [ProtoMember(12)]
  public string OrderReceiptEmailTemplateId { get; set; } = "";

  [ProtoMember(13)]
  public string PaymentFailedEmailTemplateId { get; set; } = "";

  [ProtoMember(14)]
  public string RefundSuccessEmailTemplateId { get; set; } = "";

  [ProtoMember(15)]
  public string OrderReceiptCopyEmailTemplateId { get; set; } = "";

  [ProtoMember(16)]
  public string InvoicingIntegrationFailedEmailTemplateId { get; set; } = "";

  [ProtoMember(17)]
  public string InvoicingIntegrationFailedSupportEmailTemplateId { get; set; } = "";

  [ProtoMember(18)]
  public string AutomateZReportEmailEmailTemplateId { get; set; } = "";

  [ProtoMember(19)]
  public string CompanyOrderWebInvoicingPendingEmailTemplateId { get; set; } = "";

  [ProtoMember(20)]
  public string CompanyOrderWebInvoicingApprovedEmailTemplateId { get; set; } = "";

  /// <summary>
  /// This tagged property has no constructor parameter. The full constructor leaves it as an empty
  /// string, so a caller of that constructor must assign it afterwards for a value to be sent.
  /// </summary>
  [ProtoMember(21)]
  public string CompanyApprovedWithoutAOWSignUpEmailTemplateId { get; set; } = "";

  [ProtoMember(22)]
  public string RevenueSummaryEmailEmailTemplateId { get; set; } = "";

  [ProtoMember(23)]
  public string GiftCardShareEmailTemplateId { get; set; } = "";

  [ProtoMember(24)]
  public string CustomerWelcomeEmailTemplateId { get; set; } = "";

  [ProtoMember(25)]
  public string CompanyMemberInvitationEmailTemplateId { get; set; } = "";

  [ProtoMember(26)]
  public string PreOrderLinkEmailTemplateId { get; set; } = "";

  [ProtoMember(27)]
  public string GroupPreOrderApprovedEmailTemplateId { get; set; } = "";

  [ProtoMember(28)]
  public string GroupPreOrderCanceledEmailTemplateId { get; set; } = "";

  [ProtoMember(29)]
  public bool IsAvailableForStressTest { get; set; }

  /// <summary>
  /// Nullable count: null is left out of the protobuf message and reads back as null, so "no limit
  /// given" stays distinct from a value of 0.
  /// </summary>
  [ProtoMember(30)]
  public int? PreOrderMaximumAttendeeCount { get; set; }

  [ProtoMember(31)]
  public bool AutomaticallySendPreOrderLinksToHost { get; set; }

  [ProtoMember(32)]
  public bool AutomaticallyConfirmPreOrders { get; set; }

  [ProtoMember(33)]
  public bool AutomaticallyAcceptPreOrders { get; set; }

  [ProtoMember(34)]
  public string CustomAOWUrl { get; set; } = "";

  [ProtoMember(35)]
  public string WoltIntegrationWebhookClientSecret { get; set; } = "";

  [ProtoMember(36)]
  public string WoltIntegrationWebhookId { get; set; } = "";

  /// <summary>
  /// Declared after tag 36 although the constructor takes it earlier. Protobuf matches fields by
  /// tag, so declaration order and parameter order leave the wire form unchanged.
  /// </summary>
  [ProtoMember(37)]
  public string IdentityEmailVerificationEmailTemplateId { get; set; } = "";

  [ProtoMember(38)]
  public string DeliverByOutletReminderEmailEmailTemplateId { get; set; } = "";

  [ProtoMember(39)]
  public string WebhookFailedEmailTemplateId { get; set; } = "";

  [ProtoMember(40)]
  public bool DisableTabTechReceiptSending { get; set; }

  [ProtoMember(41)]
  public bool DisableKwickReceiptSending { get; set; }
  
  /// <summary>
  /// Jumps from tag 41 to 46 and, like tag 21, is not set by the constructor. It is written only
  /// when it has a value, and a message without it leaves null. Reusing a tag number for a
  /// different meaning would make readers on each side decode the field as the wrong value.
  /// </summary>
  [ProtoMember(46)]
  public Guid? TenantGroupId { get; set; }

  /// <summary>
  /// Returns a new Version(1, 13) on each call. Version compares its minor parts as numbers, so
  /// 1.13 sorts after 1.2.
  /// </summary>
  public Version GetDtoVersion() => new(1, 13);
}
