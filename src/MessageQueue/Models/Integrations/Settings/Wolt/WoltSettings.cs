/*
 * Holds the venue id, merchant id and merchant key strings for Wolt.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Wolt;

public class WoltSettings
{
    public string VenueId { get; set; }
    public string MerchantId { get; set; }
    public string MerchantKey { get; set; }
}
