/*
 * A [Flags] enum of order formats with one bit each. All is 159, which leaves out System 32 and
 * PreGenerated 64; SystemAll adds 32 to give 191.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  [Flags]
  public enum OrderFormats
  {
    None = 0,
    EatIn = 1 << 0, // 1
    TakeAway = 1 << 1, // 2
    TableOrder = 1 << 2, // 4
    Delivery = 1 << 3, // 8
    DriveThru = 1 << 4, // 16

    System = 1 << 5, // 32
    PreGenerated = 1 << 6, // 64
    
    BoxPickup = 1 << 7, // 128

    All = EatIn | TakeAway | TableOrder | Delivery | DriveThru | BoxPickup,
    SystemAll = All | System
  }
}
