/*
 * Printer models; Other is zero, the default for an unset value.
 */
namespace Weltetor.Wildcat.Shared.Models.Outlets.Printers;

public enum PrinterModels
{
    Other = 0,
    McPrint3 = 1,
    TSP654II = 2
}
