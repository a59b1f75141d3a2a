/*
 * Outlet-level settings for gift card sales: a terminal id, two on/off flags and an optional
 * discount id. It needs no categories and its validators return true, so UpdateSettings is where
 * input is checked.
 */
using System;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Models.Integrations.Settings;

public class MpsGiftCardSettings : ISettings
{
    public MpsGiftCardSettings(string? mpsTerminalId, bool sellMpsGiftCards, bool enableOnExpress, Guid? discountId)
    {
        MpsTerminalId = mpsTerminalId;
        SellMpsGiftCards = sellMpsGiftCards;
        EnableOnExpress = enableOnExpress;
        DiscountId = discountId;
    }

    public MpsGiftCardSettings()
    {
    }

    public string? MpsTerminalId { get; set; }

    public bool SellMpsGiftCards { get; set; }

    public bool EnableOnExpress { get; set; }

    public Guid? DiscountId { get; set; }

    /// <summary>
    /// Any other MpsGiftCardSettings counts as equal; only the type is checked.
    /// </summary>
    public bool CheckIsConsideredEqual(ISettings? settings)
    {
        if (settings is not MpsGiftCardSettings) return false;
        return true;
    }

    public bool CheckIsOutletLevelIntegration()
    {
        return true;
    }

    public IntegrationTypes GetIntegrationType()
    {
        return IntegrationTypes.MpsGiftCard;
    }

    public Guid GetPermissionRequiredForUpdate()
    {
        return Constants.Permissions.ManageIntegrationId;
    }

    public bool RequiresAccountingCategory()
    {
        return false;
    }

    public bool RequiresLabourImportCategory()
    {
        return false;
    }

    public bool RequiresSalesExportCategory()
    {
        return false;
    }

    public bool ValidateNew()
    {
        return true;
    }

    public bool ValidateSettings()
    {
        return true;
    }

    public ISettings UpdateSettings(ISettings? settings)
    {
        if (settings is not MpsGiftCardSettings mpsGiftCardSettings) return this;
        // Throws only when neither the stored nor the incoming terminal id has text, so an
        // existing id lets an update without one through.
        if (MpsTerminalId.IsNullEmptyOrWhiteSpace() && mpsGiftCardSettings.MpsTerminalId.IsNullEmptyOrWhiteSpace())
            throw new BadRequestException(IntegrationErrorCodes.IntegrationSettingInvalid, "Invalid MpsTerminalId");

        // Only null keeps the stored id, while an empty or whitespace id replaces it. Example:
        // stored "T1" with incoming null stays "T1", and with incoming "" becomes "". The flags
        // and DiscountId are always overwritten, so a null DiscountId clears it.
        MpsTerminalId = mpsGiftCardSettings.MpsTerminalId ?? MpsTerminalId;
        SellMpsGiftCards = mpsGiftCardSettings.SellMpsGiftCards;
        EnableOnExpress = mpsGiftCardSettings.EnableOnExpress;
        DiscountId = mpsGiftCardSettings.DiscountId;
        return this;
    }
}
