/*
 * Import is 0 and Update is 1; Import is the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum LabourOperations
{
  Import,
  Update
}
