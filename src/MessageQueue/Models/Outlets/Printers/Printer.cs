using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Outlets.Printers;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Printers;

/// <summary>
/// Represents a printer activity.
/// </summary>
[ProtoContract]
public class Printer
       : IMessageQueueDto
{
    /// <summary>
    /// Creates a new instance of the <see cref="Printer"/> type.
    /// </summary>
    /// <param name="id">The unique identifier for that printer.</param>
    /// <param name="created">The date when that printer was created.</param>
    /// <param name="modified">The date of the last modification of that printer.</param>
    /// <param name="outletId">The unique identifier of the outlet the printer is part of.</param>
    /// <param name="name">The name of the printer.</param>
    /// <param name="templateId">
    /// The unique identifier of the template the printer is using for printouts.
    /// </param>
    /// <param name="connectionType">
    /// The <see cref="ConnectionTypes"/> used to connect to the printer.
    /// </param>
    /// <param name="serialPort">
    /// The serial port used by that printer or <see langword="null"/> if none is used.
    /// </param>
    /// <param name="hostAddress">
    /// The IP address of that printer or <see langword="null"/> if none is available.
    /// </param>
    /// <param name="macAddress">The MAC address of that printer.</param>
    /// <param name="serialNumber">The serial number of the printer.</param>
    /// <param name="paymentTerminalId">
    /// The unique identifier of the payment terminal the printer is attached to. If no payment
    /// terminal is associated or available, the value can be <see langword="null"/>.
    /// </param>
    /// <param name="model">The <see cref="PrinterModels"/>.</param>
    /// <param name="mode">The <see cref="PrinterModes"/>.</param>
    /// <param name="lastOnline">
    /// The UTC <see cref="DateTime"/> when the printer was last online. Or <see langword="null"/>
    /// if that information is not available.
    /// </param>
    /// <param name="timeout">
    /// The <see cref="TimeSpan"/> after which a printout timed out.
    /// </param>
    /// <param name="maxAttempts">
    /// The maximum attempts to print a job before the job is flagged as failed.
    /// </param>
    public Printer(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        string name,
        Guid? templateId,
        ConnectionTypes connectionType,
        SerialPort serialPort,
        HostAddress hostAddress,
        string macAddress,
        string serialNumber,
        Guid? paymentTerminalId,
        PrinterModels model,
        PrinterModes mode,
        DateTime? lastOnline,
        TimeSpan timeout,
        int maxAttempts)
    {
        // Stores every argument unchanged. SerialPort and HostAddress may each be null, depending
        // on ConnectionType, and Timeout and MaxAttempts are not range-checked.
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        Name = name;
        TemplateId = templateId;
        ConnectionType = connectionType;
        SerialPort = serialPort;
        HostAddress = hostAddress;
        MacAddress = macAddress;
        SerialNumber = serialNumber;
        PaymentTerminalId = paymentTerminalId;
        Model = model;
        Mode = mode;
        LastOnline = lastOnline;
        Timeout = timeout;
        MaxAttempts = maxAttempts;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Printer"/> type and uses the default constructor
    /// to instantiate that instance.
    /// <br/>
    /// An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public Printer()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    /// The unique identifier for that printer.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    /// The date when that printer was created.
    /// </summary>
    [ProtoMember(2)]
    public DateTime Created { get; set; }

    /// <summary>
    /// The date of the last modification of that printer.
    /// </summary>
    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    /// <summary>
    /// The unique identifier of the outlet the printer is part of.
    /// </summary>
    [ProtoMember(4)]
    public Guid OutletId { get; set; }

    /// <summary>
    /// The name of the printer.
    /// </summary>
    [ProtoMember(5)]
    public string Name { get; set; }

    /// <summary>
    /// The unique identifier of the template the printer is using for printouts.
    /// </summary>
    [ProtoMember(6)]
    public Guid? TemplateId { get; set; }

    /// <summary>
    /// The <see cref="ConnectionTypes"/> used to connect to the printer.
    /// </summary>
    [ProtoMember(7)]
    public ConnectionTypes ConnectionType { get; set; }

    /// <summary>
    /// The serial port used by that printer or <see langword="null"/> if none is used.
    /// </summary>
    [ProtoMember(8)]
    public SerialPort SerialPort { get; set; }

    /// <summary>
    /// The IP address of that printer or <see langword="null"/> if none is available.
    /// </summary>
    [ProtoMember(9)]
    public HostAddress HostAddress { get; set; }

    /// <summary>
    /// The MAC address of that printer.
    /// </summary>
    [ProtoMember(10)]
    public string MacAddress { get; set; }

    /// <summary>
    /// Tag 11 carries the printer's serial number as a free string. It is distinct from the
    /// SerialPort value at tag 8.
    /// </summary>
    [ProtoMember(11)]
    public string SerialNumber { get; set; }

    /// <summary>
    /// The unique identifier of the payment terminal the printer is attached to. If no payment
    /// terminal is associated or available, the value can be <see langword="null"/>.
    /// </summary>
    [ProtoMember(12)]
    public Guid? PaymentTerminalId { get; set; }

    /// <summary>
    /// The <see cref="PrinterModels"/>.
    /// </summary>
    [ProtoMember(13)]
    public PrinterModels Model { get; set; }

    /// <summary>
    /// The <see cref="PrinterModes"/>.
    /// </summary>
    [ProtoMember(14)]
    public PrinterModes Mode { get; set; }

    /// <summary>
    /// The UTC <see cref="DateTime"/> when the printer was last online. Or <see langword="null"/>
    /// if that information is not available.
    /// </summary>
    [ProtoMember(15)]
    public DateTime? LastOnline { get; set; }

    /// <summary>
    /// The <see cref="TimeSpan"/> after which a printout timed out.
    /// </summary>
    [ProtoMember(16)]
    public TimeSpan Timeout { get; set; }

    /// <summary>
    /// The maximum attempts to print a job before the job is flagged as failed.
    /// </summary>
    [ProtoMember(17)]
    public int MaxAttempts { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => new Version(2, 3);
}
