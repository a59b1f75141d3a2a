/*
 * Declares the AssignPositionType positions and the EventTypes kinds used by message envelopes.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

/// <summary>
/// Five positions; the default value zero is None.
/// </summary>
public enum AssignPositionType
{
    None,
    Beginning,
    End,
    Stored,
    Subscribe
}

/// <summary>
/// Values are explicit and are not listed in numeric order; for example, RefundRequested 26 sits
/// between Metadata 5 and Captured 35. Only the number identifies a kind. A default zero value
/// means Created, not Unknown, which is -1. Every value from 0 to 55 is used exactly once, and
/// Migration stands apart at 1000, so the next free value after the main run is 56.
/// </summary>
public enum EventTypes
{
    Unknown = -1,
    Created = 0,
    Updated = 1,
    Deleted = 2,
    UnDeleted = 3,
    Refunded = 4,
    Metadata = 5,
    RefundRequested = 26,
    Captured = 35,
    ItemAdded = 22,
    ItemUpdated = 23,
    ItemDeleted = 24,
    Retry = 29,
    CashBoxOpen = 6,
    Paid = 7,
    PaymentUpdated = 8,
    ReceiptCopy = 9,
    ChangeSumUpdated = 10,
    Published = 11,
    InitialCreated = 12,
    InitialDeleted = 13,
    InitialRefunded = 14,
    OpenChecksUpdated = 15,
    VoucherBasisIntegration = 16,
    IntegrationLogRetry = 17,
    Print = 18,
    Anonymized = 19,
    Sync = 20,
    SetTip = 21,
    OrderPublished = 25,
    IncrementalUnpredict = 27,
    UnhandledRefundHandled = 28,
    UpdatePrinter = 30,
    TestJobStart = 31,
    TestJobStop = 32,
    TestJobRequestResponse = 33,
    TestJobFinished = 34,
    CardRevenue = 36,
    CashBoxClose = 37,
    ExternalIdUpdated = 38,
    OrderInvoiceHandlingUpdated = 39,
    OrderInvoiceSyncIntegrationResult = 40,
    VoucherBasisRecalculated = 41,
    ClientLastOnlineUpdated = 42,
    OutletLicensePoolUpdated = 43,
    OutletDisabled = 44,
    FlushPermissions = 45,
    UserMerged = 46,
    RefundOrderPublished = 47,
    OpenChecksAmountUpdated = 48,
    StatusChanged = 49,
    CommentAdded = 50,
    CommentEdited = 51,
    CommentDeleted = 52,
    ReprintRequested = 53,
    Reprinted = 54,
    ReprintFailed = 55,
    Migration = 1000
}
