/*
 * Default is 0, Local 1 and Cloud 2.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum PrinterModes
{
  Default = 0,
  Local = 1,
  Cloud = 2
}
