/*
 * Defines the three kinds of menu tree item: branch, leaf and favorites branch.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    /// <summary>
    /// Members take implicit values 0, 1 and 2 in order, so reordering them changes their numbers.
    /// </summary>
    public enum MenuTreeItemTypes
    {
        Branch,
        Leaf,
        FavoritesBranch
    }
}
