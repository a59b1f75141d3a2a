/*
 * Wraps a pre-order info value, set once at construction, and tags itself "PreOrder". Equals is
 * not overridden, so equality is by reference.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.PreOrder;

public class PreOrderMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public PreOrderMetadata(PreOrderInfo preOrderInfo)
    {
        PreOrderInfo = preOrderInfo;
    }

    public PreOrderInfo PreOrderInfo { get; }

    public string GetMetadataType()
    {
        return "PreOrder";
    }
}
