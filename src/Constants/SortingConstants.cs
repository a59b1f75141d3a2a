/*
 * Sort-order strings and the default sort column name, declared as static readonly strings rather
 * than const.
 */
namespace Weltetor.Wildcat.Shared.Constants
{
    public class SortingConstants
    {
        public static readonly string AscendingOrder = "asc";
        public static readonly string DescendingOrder = "desc";
        public static readonly string DefaultColumn = "Created";
    }
}
