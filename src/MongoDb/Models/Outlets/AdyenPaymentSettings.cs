/*
 * Immutable pair of flags that say whether Swish and Vipps are shown as payment options. Outlet
 * holds one of these as its PaymentSettings.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class AdyenPaymentSettings : IDto
{
    [System.Text.Json.Serialization.JsonConstructor]
    public AdyenPaymentSettings(
        bool showSwish,
        bool showVipps
        )
    {
        ShowSwish = showSwish;
        ShowVipps = showVipps;
    }
    #region Properties

    public bool ShowSwish { get; }
    public bool ShowVipps { get; }
    #endregion Properties
}
