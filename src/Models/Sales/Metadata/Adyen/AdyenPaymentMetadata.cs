using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Adyen;

/// <summary>
/// Defined at
/// https://docs.adyen.com/api-explorer/Payment/latest/post/payments#responses-200-additionalData for V2 transactions.
/// https://docs.adyen.com/api-explorer/Checkout/67/post/payments#responses-200-additionalData for V3 transactions.
/// </summary>
public class AdyenPaymentMetadata : IMetadata
{
    /// <summary>
    /// This type key is exposed as a constant, so other code can match it without an instance.
    /// </summary>
    public const string MetadataType = "AdyenPayment";
    
    /// <summary>
    /// Copies selected keys from a provider additionalData map. Absent keys leave their properties
    /// null.
    /// </summary>
    public AdyenPaymentMetadata(Dictionary<string, string> additionalResponse)
    {
        // With a null map every property stays null instead of throwing.
        if (additionalResponse == null) return; // shouldn't be null, but definitely no access if it is

        // ContainsKey followed by the indexer does two lookups. The keys are case-sensitive under
        // the dictionary's default comparer.
        if (additionalResponse.ContainsKey("avsResult"))
            AvsResult = additionalResponse["avsResult"];
        if (additionalResponse.ContainsKey("cvcResult"))
            CvcResult = additionalResponse["cvcResult"];
        if (additionalResponse.ContainsKey("refusalReasonRaw"))
            RefusalReasonRaw = additionalResponse["refusalReasonRaw"];
        if (additionalResponse.ContainsKey("refusalCodeRaw"))
            RefusalCodeRaw = additionalResponse["refusalCodeRaw"];
        if (additionalResponse.ContainsKey("acquirerCode"))
            AcquirerCode = additionalResponse["acquirerCode"];
        if (additionalResponse.ContainsKey("acquirerReference"))
            AcquirerReference = additionalResponse["acquirerReference"];   
        // The dotted key "swish.payerAlias" maps to the property SwishPayerAlias.
        if (additionalResponse.ContainsKey("swish.payerAlias"))
            SwishPayerAlias = additionalResponse["swish.payerAlias"];
    }

    /// <summary>
    /// Only this constructor is used for deserialization. The dictionary constructor is not.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public AdyenPaymentMetadata(
        string avsResult,
        string cvcResult,
        string refusalReasonRaw,
        string refusalCodeRaw,
        string acquirerCode,
        string acquirerReference,
        string swishPayerAlias)
    {
        AvsResult = avsResult;
        CvcResult = cvcResult;
        RefusalReasonRaw = refusalReasonRaw;
        RefusalCodeRaw = refusalCodeRaw;
        AcquirerCode = acquirerCode;
        AcquirerReference = acquirerReference;
        SwishPayerAlias = swishPayerAlias;
    }

    public string AvsResult { get; }
    public string CvcResult { get; }
    /// <summary>
    /// This is the refusal reason coming back from the provider. For example for Nets if the card is incorrect it will return "932"
    /// This is the raw value and not the normalized value "46301" for incorrect card
    /// </summary>
    public string RefusalReasonRaw { get; } 
    /// <summary>
    /// This is the refusal reason coming back from the provider. For example for Nets if the card is incorrect it will return "35"
    /// This is the raw value and not the normalized value "46401" for incorrect card
    /// </summary>
    public string RefusalCodeRaw { get; }
    public string AcquirerCode { get; }
    public string AcquirerReference { get; }
    public string SwishPayerAlias { get; }

    public string GetMetadataType() => MetadataType;
}
