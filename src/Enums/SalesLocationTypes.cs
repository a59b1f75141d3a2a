/*
 * None is 0 and therefore the default; Table through Online are numbered 1 to 4.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum SalesLocationTypes
{
  None,
  Table,
  Pos,
  Express,
  Online
}
