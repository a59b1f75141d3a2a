/*
 * Lists every audit log event kind with a fixed integer value. Each kind carries a GroupType
 * attribute naming one group: Check, ManagementHistory, OutletClient or All. The group lives on
 * the enum field as metadata, not in the number, so code that groups or filters events must read
 * the attribute by reflection. Beside the enum sits IAuditLogDtoable, through which a type builds
 * its own audit log DTO.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.AuditLogs;

/// <summary>
/// Values are explicit and rise in declaration order, but they are not contiguous: 19 and 21 have
/// no member. Casting either integer yields an unnamed value, and Enum.IsDefined returns false for
/// it. Changing a number changes the integer that member converts to, so existing numbers stay as
/// they are.
/// </summary>
public enum AuditLogTypes
{
    /// <summary>
    /// None is zero, so it is the value of an uninitialised field. It is tagged All rather than a
    /// specific group.
    /// </summary>
    [GroupType(AuditLogGroupTypes.All)]
    None = 0,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemQuantityChanged = 1,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemPriceUpdate = 2,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemMove = 3,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckSplit = 4,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckDeleted = 5,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckCreated = 6,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckPreviewPrinted = 7,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckTicketed = 8,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckDiscounted = 9,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckMoved = 10,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemAdded = 11,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemRemoved = 12,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemSplit = 13,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckMerged = 14,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckPaymentCreated = 15,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckPaymentCanceled = 16,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    WayOfPaymentAddedToOutlet = 17,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    WayOfPaymentRemovedFromOutlet = 18,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    WayOfPaymentCreated = 20,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    WayOfPaymentDeleted = 22,
    [GroupType(AuditLogGroupTypes.All)]
    VoucherBasisPublish = 23,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductPriceUpdate = 24,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    TaxCreated = 25,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    TaxDeleted = 26,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    TaxChanged = 27,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    TaxAddedToOutlet = 28,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    TaxRemovedFromOutlet = 29,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    TaxUpdatedOnOutlet = 30,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    FeeCreated = 31,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    FeeDeleted = 32,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    FeeUpdated = 33,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    FeeAddedToOutlet = 34,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    FeeRemovedFromOutlet = 35,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    FeeUpdatedOnOutlet = 36,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductGroupCreated = 37,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductGroupDeleted = 38,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductGroupUpdated = 39,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductGroupAddedToOutlet = 40,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductGroupUpdatedOnOutlet = 41,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductGroupRemovedFromOutlet = 42,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemModificationUpdated = 43,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemKitchenMessageUpdated = 44,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    WayOfPaymentUpdatedOnOutlet = 45,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemProductUpdated = 46,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemCourseUpdated = 47,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemDiscountUpdated = 48,
    [GroupType(AuditLogGroupTypes.Check)]
    CreatedCheckTenantUserIdUpdated = 49,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckForwarded = 50,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckItemUnitQuantityChanged = 51,
    [GroupType(AuditLogGroupTypes.OutletClient)]
    CashBoxOpen = 52,
    [GroupType(AuditLogGroupTypes.OutletClient)]
    CashBoxClose = 53,
    [GroupType(AuditLogGroupTypes.OutletClient)]
    OutletClientAuthenticated = 54,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckPaymentRefunded = 55,
    [GroupType(AuditLogGroupTypes.Check)]
    PayAndGoOriginalCheckPaymentCompleted = 56,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckReceiptPrinted = 57,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckRefundReceiptPrinted = 58,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckReceiptCopyPrinted = 59,
    [GroupType(AuditLogGroupTypes.OutletClient)]
    OutletClientStarted = 60,
    [GroupType(AuditLogGroupTypes.OutletClient)]
    OutletClientStopped = 61,
    [GroupType(AuditLogGroupTypes.OutletClient)]
    OutletClientLoggedOut = 62,
    [GroupType(AuditLogGroupTypes.OutletClient)]
    PosChangeSumUpdated = 63,
    [GroupType(AuditLogGroupTypes.Check)]
    CheckReceiptDeliveredElectronically = 64,
    [GroupType(AuditLogGroupTypes.All)]
    VoucherBasisXReportPrinted = 65,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    OutletTipSettingsUpdated = 66,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    DiscountCreated = 67,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    DiscountUpdated = 68,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    DiscountDeleted = 69,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductProductGroupUpdated = 70,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    DiscountAddedToOutlet = 71,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    DiscountRemovedFromOutlet = 72,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductAddedToOutlet = 73,
    [GroupType(AuditLogGroupTypes.ManagementHistory)]
    ProductRemovedFromOutlet = 74,
}

/// <summary>
/// Implemented by types that build their own audit log DTO. The constraint means the returned T is
/// always an IAuditLogDto, so callers can handle results through that interface.
/// </summary>
public interface IAuditLogDtoable<T> where T : IAuditLogDto
{
    T CreateAuditLogDto();
}
