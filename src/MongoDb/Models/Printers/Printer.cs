/*
 * Holds a printer's stored settings for one outlet as an immutable MongoDB document model. Every
 * value comes in through the primary constructor and is exposed read-only. System.Text.Json uses
 * that constructor when deserializing. The archive metadata is the only member that can change
 * after construction.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Outlets.Printers;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Printers;

/// <summary>
/// Tags the model with collection name Printer and version 1.1. The method-targeted JsonConstructor
/// makes System.Text.Json bind JSON properties to the primary constructor's parameters by name,
/// which it needs because no property has a setter.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Printer", Version = "1.1")]
[method: JsonConstructor]
public class Printer(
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
	int maxAttempts) :
	IArchiveModel, IMongoDbSyncable
{
	public Guid Id { get; } = id;
	public DateTime Created { get; } = created;
	public DateTime Modified { get; } = modified;
	public Guid OutletId { get; } = outletId;
	public string Name { get; } = name;
	public Guid? TemplateId { get; } = templateId;
	public ConnectionTypes ConnectionType { get; } = connectionType;
	public SerialPort SerialPort { get; } = serialPort;
	public HostAddress HostAddress { get; } = hostAddress;
	public string MacAddress { get; } = macAddress;
	public string SerialNumber { get; } = serialNumber;
	public Guid? PaymentTerminalId { get; } = paymentTerminalId;
	public PrinterModels Model { get; } = model;
	public PrinterModes Mode { get; } = mode;
	public DateTime? LastOnline { get; } = lastOnline;
	public TimeSpan Timeout { get; } = timeout;
	public int MaxAttempts { get; } = maxAttempts;

	/// <summary>
	/// True only when ConnectionType is PaymentTerminal; every other connection type gives false.
	/// It is computed from ConnectionType on each read rather than passed to the constructor.
	/// </summary>
	public bool IsServerPrint => ConnectionType is ConnectionTypes.PaymentTerminal;

	/// <summary>
	/// This is not a constructor parameter, so it starts null and must be assigned after
	/// construction.
	/// </summary>
	public IArchiveMetadata? ArchiveMetadata { get; set; }
}
