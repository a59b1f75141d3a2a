/*
 * Pairs a host string with a port number. The host is stored without checks, and ushort limits the
 * port to 0 through 65535.
 */
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class HostAddress : ValueObject<HostAddress>
{
    public static readonly string LocalHost = "127.0.0.1";

    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public HostAddress(string host, ushort port)
    {
        Host = host;
        Port = port;
    }

    private HostAddress()
    {
    }

    /// <summary>
    /// Each access builds a new instance with an empty host and port 0.
    /// </summary>
    public static HostAddress DefaultValue => new(string.Empty, 0);
    [ProtoMember(1)]
    public string Host { get; private set; }

    [ProtoMember(2)]
    public ushort Port { get; private set; }

    public override HostAddress CopyOf()
    {
        return new HostAddress(Host, Port);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        // Both parts take part in equality, so the same host on another port is a different
        // address.
        yield return Host;
        yield return Port;
    }
}
