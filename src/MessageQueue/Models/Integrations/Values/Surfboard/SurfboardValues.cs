/*
 * Holds four optional strings for Surfboard: a merchant id, a web KYB URL, an application status
 * and a store id.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Values.Surfboard;

public class SurfboardValues
{
    /// <summary>
    /// Every argument is nullable, so any of them can be absent.
    /// </summary>
    public SurfboardValues(string? merchantId, string? webKybUrl, string? applicationStatus, string? storeId)
    {
        MerchantId = merchantId;
        WebKybUrl = webKybUrl;
        ApplicationStatus = applicationStatus;
        StoreId = storeId;
    }

    public SurfboardValues()
    {
    }

    public string? MerchantId { get; set; }
    public string? WebKybUrl { get; set; }
    public string? ApplicationStatus { get; set; }
    public string? StoreId { get; set; }
}
