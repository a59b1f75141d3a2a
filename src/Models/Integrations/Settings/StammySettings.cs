/*
 * Settings that are not outlet-level, holding an API key and an optional discount id. Equality
 * rests on ApiKey alone, and none of the category or validation checks can fail.
 */
using System;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Models.Integrations.Settings;

public class StammySettings : ISettings
{
    public StammySettings(string? apiKey, Guid? discountId)
    {
        ApiKey = apiKey;
        DiscountId = discountId;
    }

    public StammySettings()
    {
    }

    public string? ApiKey { get; set; }

    public Guid? DiscountId { get; set; }

    public bool CheckIsConsideredEqual(ISettings? settings)
    {
        if (settings is not StammySettings stammy) return false;
        // Null keys on both sides count as equal.
        return ApiKey == stammy.ApiKey;
    }

    public ISettings UpdateSettings(ISettings? updateFrom)
    {
        if (updateFrom is not StammySettings stammy) return this;
        // A null key keeps the stored one, while DiscountId is always overwritten, so sending null
        // clears the discount. Example: stored key "k1" with an incoming null key and null
        // discount leaves "k1" with no discount.
        ApiKey = stammy.ApiKey ?? ApiKey;
        DiscountId = stammy.DiscountId;
        return this;
    }

    public bool CheckIsOutletLevelIntegration()
    {
        return false;
    }

    public IntegrationTypes GetIntegrationType()
    {
        return IntegrationTypes.Stammy;
    }

    public Guid GetPermissionRequiredForUpdate()
    {
        return Constants.Permissions.ManageIntegrationId;
    }

    public bool RequiresAccountingCategory()
    {
        return false;
    }

    public bool RequiresSalesExportCategory()
    {
        return false;
    }

    public bool RequiresLabourImportCategory()
    {
        return false;
    }

    public bool ValidateSettings()
    {
        return true;
    }

    public bool ValidateNew()
    {
        return true;
    }
}
