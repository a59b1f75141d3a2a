/*
 * Regular is 0, SpecialOne 1 and SpecialTwo 2 by position.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum LabourCostTypes
{
  Regular,
  SpecialOne,
  SpecialTwo
}
