/*
 * Parses a client's version string like "1.2.3-beta.4" into a numeric version, an environment name
 * and an environment number, and counts calls and distinct addresses for that client version. Call
 * counting stops after 500 calls and address tracking after 20 distinct addresses, after which
 * each reports null. GetKey joins the parsed parts into a key.
 */
using System.Text;

namespace Weltetor.Wildcat.Shared.Middlewares;

public class VersionItem
{
    public VersionItem(string client, string version, string address)
    {
        Client = client;
        UnparsedVersion = version;
        NumberOfCalls = 1;

        var versionParts = version.Split("-");
        if (Version.TryParse(versionParts[0], out var versionValue))
        {
            Version = versionValue;
        }
        
        // Environment is set only when the string has exactly one dash, so "1.0-a-b" leaves it
        // null.
        if (versionParts.Length == 2)
        {
            var environmentParts = versionParts[1].Split(".");
            
            Environment = environmentParts[0];
            if (environmentParts.Length == 2 && int.TryParse(environmentParts[1], out var environmentVersion))
            {
                EnvironmentVersion = environmentVersion;
            }
        }
        
        _clientIps = [address];
    }

    private List<string> _clientIps = [];

    public string Client { get; }
    public string UnparsedVersion { get; }

    public Version? Version { get; }
    public string? Environment { get; }
    public int? EnvironmentVersion { get; }
    public int? NumberOfCalls { get;  private set; }
    public int? IpAddressCount => _clientIps?.Count;
    
    /// <summary>
    /// Version is null when the text before the first dash fails Version.TryParse.
    /// </summary>
    public bool IsValid => Client != null && Version != null;
    public void IncreaseCalls()
    {
        if (NumberOfCalls == null)
        {
            return;
        }
        
        // The 501st call sets the count to null, and the early return above then keeps it null.
        NumberOfCalls = NumberOfCalls + 1;
        if (NumberOfCalls > 500) // Only log the first 500 calls
        {
            NumberOfCalls = null;
        }
    }

    object lockObject = new();
    public void AddAddress(string address)
    {
        lock (lockObject)
        {
            if (_clientIps == null)
            {
                return;
            }
            if (_clientIps.Any(i => i == address))
            {
                return;
            }
        
            _clientIps.Add(address);
            // The 21st distinct address nulls the list, so IpAddressCount becomes null and later
            // adds are ignored.
            if (_clientIps.Count > 20) // Only log the first 20 ips
            {
                _clientIps = null;
            }
        }
    }
    
    public string GetKey()
    {
        StringBuilder builder = new ();
        // "1.2.3-beta.4" from client "app" yields "app-1.2.3-beta.4".
        builder.Append($"{Client}-{Version}");
        if (Environment != null)
        {
            builder.Append($"-{Environment}");
        }
        if (EnvironmentVersion != null)
        {
            builder.Append($".{EnvironmentVersion}");
        }
        
        return builder.ToString();
    }
}
