/*
 * Table check removal reasons; VisitEnded, declared first, is the zero default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum ReservationTableCheckRemovalReasons
    {
        VisitEnded,
        TableRemoved
    }
}
