namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;

/// <summary>
/// Travels as Integration tag 21; a parameterless constructor is kept for deserialization.
/// </summary>
public class AdyenSettings
{
    /// <summary>
    /// Gets or sets the merchant ID.
    /// </summary>
    public string MerchantId { get; set; }

    public AdyenSettings(
        string merchantId
    )
    {
        MerchantId = merchantId;
    }

    public AdyenSettings()
    {
    }
}
