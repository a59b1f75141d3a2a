/*
 * Three switches that mark which order receipt and refund emails are overridden.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.PublicApi;

public class EmailOverrideSettings
{
    public bool OverrideOrderReceiptEmail { get; set; }
    public bool OverrideOrderReceiptCopyEmail { get; set; }
    public bool OverrideRefundSuccessEmail { get; set; }
}
