/*
 * Immutable record of a printer found on the network, held entirely as strings: MAC and IP
 * addresses, gateway, subnet mask, IP version and protocol, response and firmware versions, name,
 * manufacturer and model. OutletClient.DiscoveredPrinters holds a collection of these, and the
 * annotated constructor stores the arguments as given.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.OutletClients;
public class DiscoveredPrinter : IDto
{
    #region ctor

    /// <summary>
    /// System.Text.Json binds each constructor parameter to the property with the same name,
    /// ignoring case, so iPAddress fills IPAddress and iPVersion fills IPVersion. Renaming either
    /// side without the other stops that value from being read.
    /// </summary>
    [System.Text.Json.Serialization.JsonConstructor]
    public DiscoveredPrinter(
        string? macAddress,
        string serialNumber,
        string iPAddress,
        string gateway,
        string subnetMask,
        string iPVersion,
        string iPAddressProtocol,
        string responseVersion,
        string firmwareVersion,
        string name,
        string manufacturer,
        string model)
    {
        MacAddress = macAddress;
        SerialNumber = serialNumber;
        IPAddress = iPAddress;
        Gateway = gateway;
        SubnetMask = subnetMask;
        IPVersion = iPVersion;
        IPAddressProtocol = iPAddressProtocol;
        ResponseVersion = responseVersion;
        FirmwareVersion = firmwareVersion;
        Name = name;
        Manufacturer = manufacturer;
        Model = model;
    }
    #endregion ctor

    #region Properties
    public string MacAddress { get; }
    public string SerialNumber { get; }
    public string IPAddress { get; }
    public string Gateway { get; }
    public string SubnetMask { get; }
    public string IPVersion { get; }
    public string IPAddressProtocol { get; }
    public string ResponseVersion { get; }
    public string FirmwareVersion { get; }
    public string Name { get; }
    public string Manufacturer { get; }
    public string Model { get; }
    #endregion Properties
}
