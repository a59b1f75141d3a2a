/*
 * Immutable record of one connection's identifier and both endpoints, each given as an address
 * string and a port number.
 */
namespace Weltetor.Wildcat.Shared.Models.HttpContexts;

public class ConnectionInfo(string id, string remoteIpAddress, int remotePort, string localIpAddress, int localPort)
{
    public string Id { get; } = id;
    public string RemoteIpAddress { get; } = remoteIpAddress;
    public int RemotePort { get; } = remotePort;
    public string LocalIpAddress { get; } = localIpAddress;
    public int LocalPort { get; } = localPort;
}
