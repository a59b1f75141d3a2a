/*
 * Read-only connection settings: address, user name, password, port, connection count and
 * over-connection limit.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk;

public interface ILockmanagerSettings
{
    string Address { get; }
    string UserName { get; }
    string Password { get; }
    int Port { get; }
    int Connections { get; }
    int MaxOverConnections { get; }
}
