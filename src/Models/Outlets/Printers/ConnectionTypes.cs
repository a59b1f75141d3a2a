/*
 * Printer connection kinds numbered from one, so zero is not a defined value.
 */
namespace Weltetor.Wildcat.Shared.Models.Outlets.Printers;

public enum ConnectionTypes
{
    HostAddress = 1,
    SerialPort = 2,
    PaymentTerminal = 3,
    StarCloudPrint = 4,
}
