/*
 * Email template kinds numbered explicitly from 0 to 23. The obsolete member keeps 9, so no later
 * value moves.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum EmailTemplateTypes
  {
    OrderReceipt = 0,
    PaymentFailed = 1,
    RefundSuccess = 2,
    OrderReceiptCopy = 3,
    InvoicingIntegrationFailed = 4,
    InvoicingIntegrationFailedSupport = 5,
    AutomateZReportEmail = 6,
    CompanyOrderWebInvoicingPending = 7,
    CompanyOrderWebInvoicingApproved = 8,
    /// <summary>
    /// It stays declared despite being obsolete so that value 9 is not reused by another template.
    /// </summary>
    [Obsolete("Doesn't create identity users from company approval now")]
    CompanyApprovedWithoutAOWSignUp = 9,
    RevenueSummaryEmail = 10,
    GiftCardShare = 11,
    CustomerWelcomeEmail = 12,
    CompanyMemberInvitation = 13,
    IdentityEmailVerification = 14,
    PreOrderLinkEmail = 15,
    GroupPreOrderApproved = 16,
    GroupPreOrderCanceled = 17,
    DeliverByOutletReminder = 18,
    WebhookFailed = 19,
    BroadcastEmail = 20,
    CheckReceipt = 21,
    OrderRefundReceipt = 22,
    MessageModeLog = 23
  }
}
