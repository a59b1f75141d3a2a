/*
 * Metadata of type "GuestGroup" holding an optional sign-in discount id; the parameterless
 * constructor leaves it null, and SetSignInDiscountId can change or clear it.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.GuestGroups;

public class GuestGroupMetadata : IMetadata
{
    [JsonConstructor]
    public GuestGroupMetadata(Guid? signInDiscountId)
    {
        SignInDiscountId = signInDiscountId;
    }

    public GuestGroupMetadata()
    {
        
    }
    public Guid? SignInDiscountId { get; private set; }
    public void SetSignInDiscountId(Guid? signInDiscountId)
    {
        SignInDiscountId = signInDiscountId;
    }

    public string GetMetadataType()
    {
        return "GuestGroup";
    }
}
