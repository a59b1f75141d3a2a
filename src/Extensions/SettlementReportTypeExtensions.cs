/*
 * Maps a settlement report type to the payment method of the same provider. Adyen and Surfboard
 * are the only mapped types; any other value throws NotSupportedException.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class SettlementReportTypeExtensions
{
    public static PaymentMethodTypes ToPaymentMethodType(this SettlementReportTypes settlementReportType)
    {
        return settlementReportType switch
        {
            SettlementReportTypes.Adyen => PaymentMethodTypes.Adyen,
            SettlementReportTypes.Surfboard => PaymentMethodTypes.Surfboard,
            _ => throw new NotSupportedException($"Settlement report type {settlementReportType} is not supported.")
        };
    }
}
