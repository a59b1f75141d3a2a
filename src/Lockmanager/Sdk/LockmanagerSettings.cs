/*
 * Holds the lock manager connection settings and clamps the pool sizes on construction, so later
 * code can rely on Connections being at least 1 and MaxOverConnections being at least Connections.
 */
using System;

#nullable disable
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk;

public class LockmanagerSettings : ILockmanagerSettings
{
  public LockmanagerSettings(
    string address,
    string userName,
    string password,
    int port,
    int connections,
    int maxConnections)
  {
    this.Address = address;
    this.UserName = userName;
    this.Password = password;
    this.Port = port;
    this.Connections = Math.Max(connections, 1);
    // Example: connections 0 and maxConnections 0 give 1 and 1, while connections 4 and
    // maxConnections 2 give 4 and 4.
    this.MaxOverConnections = Math.Max(maxConnections, this.Connections);
  }

  public string Address { get; }

  public string UserName { get; }

  public string Password { get; }

  public int Port { get; }

  public int Connections { get; }

  public int MaxOverConnections { get; }
}
