/*
 * Systems a product may be shown on; zero is named Invalid.
 */
namespace Weltetor.Wildcat.Shared.Models.Products;

public enum SystemVisibilities
{
    Invalid = 0,
    Pos = 1,
    MobilePos = 2,
    Express = 3,
    OrderApp = 4,
    OrderWeb = 5,
    External = 6,
    Deliverect = 7,
}
