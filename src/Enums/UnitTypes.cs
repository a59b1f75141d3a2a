/*
 * Four unit kinds numbered 0 to 3; the default is Pieces.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum UnitTypes
{
    Pieces,
    Weight,
    Volume,
    Time
}
