/*
 * Immutable holder of three yes/no switches that say whether the order receipt email, the receipt
 * copy email and the refund success email are overridden. JSON deserialization fills them through
 * the annotated constructor, and they cannot change afterwards.
 */
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Integrations;
public class EmailOverrideSettings
{
    [JsonConstructor]
    public EmailOverrideSettings(
        bool overrideOrderReceiptEmail,
        bool overrideOrderReceiptCopyEmail,
        bool overrideRefundSuccessEmail)
    {
        OverrideOrderReceiptEmail = overrideOrderReceiptEmail;
        OverrideOrderReceiptCopyEmail = overrideOrderReceiptCopyEmail;
        OverrideRefundSuccessEmail = overrideRefundSuccessEmail;
    }
    #region Properties
    public bool OverrideOrderReceiptEmail { get; }
    public bool OverrideOrderReceiptCopyEmail { get; }
    public bool OverrideRefundSuccessEmail { get; }
    #endregion Properties
}
