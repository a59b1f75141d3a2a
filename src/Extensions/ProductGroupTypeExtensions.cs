using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class ProductGroupTypeExtensions
{
    /// <summary>
    /// Determines if the product group type is a system product group type. A system product group type is one with a custom or no custom ShortCode and can not be created by the user.
    /// </summary>
    /// <returns></returns>
    public static bool IsSystemProductGroupType(this ProductGroupTypes type)
    {
        // None counts as a system product group type here.
        return type switch
        {
            ProductGroupTypes.None or ProductGroupTypes.Service or ProductGroupTypes.Liquor or ProductGroupTypes.NonDrink or ProductGroupTypes.Deposit => true,
            _ => false,
        };
    }
}
