/*
 * Three print kinds; the default value zero is TicketPrint.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TicketPrintTypes
{
    TicketPrint,
    CorrectionTicketPrint,
    CheckMoveTicketPrint
}
