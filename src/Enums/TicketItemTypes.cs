/*
 * Three ticket item kinds; the default value zero is TicketItem.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TicketItemTypes
{
    TicketItem,
    MultiProductSubItem,
    AddOnProductSubItem
}
