/*
 * Names the three product modification kinds and a Replace, Add, Remove ordering for them. It also
 * provides checks that compare a string with each kind through
 * ProductModification.AreModificationsEqual.
 */
using Weltetor.Wildcat.Shared.ValueObjects.Sales;

namespace Weltetor.Wildcat.Shared.Models.Sales.Modifications;

public class ProductModificationTypes
{
    public const string Add = "Add";

    public const string Remove = "Remove";

    public const string Replace = "Replace";
    
    /// <summary>
    /// The index in this list gives Replace 0, Add 1, Remove 2.
    /// </summary>
    public static List<string> SortOrder = new() { Replace, Add, Remove };

    public static bool IsAdd(string modification)
    {
        return ProductModification.AreModificationsEqual(modification, Add);
    }
    
    public static bool IsRemove(string modification)
    {
        return ProductModification.AreModificationsEqual(modification, Remove);
    }
    
    public static bool IsReplace(string modification)
    {
        return ProductModification.AreModificationsEqual(modification, Replace);
    }
}
