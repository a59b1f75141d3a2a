/*
 * A [Flags] enum of client apps with one bit each, plus named sets; for example, CustomerFacing is
 * 1 | 2 | 4 = 7.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  [Flags]
  public enum ClientAppTypes
  {
    None = 0,

    OrderApp =     1 << 0, // 1
    OrderWeb =     1 << 1, // 2
    Express =      1 << 2, // 4
    Pos =          1 << 3, // 8
    Cloud =        1 << 4, // 16
    G2OrderManager = 1 << 5, // 32
    External =     1 << 6, // 64
    Deliverect =   1 << 7, // 128

    //Sets
    OrderApps = OrderApp | OrderWeb,
    CustomerFacing = OrderApp | OrderWeb | Express,
    /// <summary>
    /// All is 1 + 2 + 4 + 8 + 16 + 32 = 63, so it leaves out External (64) and Deliverect (128).
    /// </summary>
    All = OrderApp | OrderWeb | Express | Pos | Cloud | G2OrderManager,
  }
}
