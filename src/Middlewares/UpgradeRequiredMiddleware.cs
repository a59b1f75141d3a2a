/*
 * Records the client and version sent in request headers in a static dictionary shared by all
 * requests. If a higher recorded version exists for the same client and environment, it adds an
 * 'UpgradeRequired' response header naming that version. Invoke runs this check first and then
 * always calls the next delegate, so the header is set before later middleware writes the
 * response.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Http;
using Serilog;

namespace Weltetor.Wildcat.Shared.Middlewares;

// Response has a 'UpgradeRequired' header if the client needs to upgrade
public class UpgradeRequiredMiddleware
{
    private readonly ILogger _logger;
    private readonly RequestDelegate _next;


    public UpgradeRequiredMiddleware(ILogger logger, RequestDelegate next)
    {
        _logger = logger;
        _next = next;
    }

    public async Task Invoke(HttpContext context)
    {
        Handle(context);
        
        // continue with the next middleware
        await _next(context);
    }

    /// <summary>
    /// Returns without touching state if either request header is missing, the response already has
    /// the header, or the parsed item is not valid.
    /// </summary>
    private void Handle(HttpContext context)
    {
        if (!context.Request.Headers.ContainsKey("client") || !context.Request.Headers.ContainsKey("client-version"))
        {
            return;
        }

        if (context.Response.Headers.ContainsKey("UpgradeRequired"))
        {
            _logger.Verbose("Response header already contains 'UpgradeRequired'");
            return;
        }
        
        var client = (string) context.Request.Headers["client"]!;
        var version = (string) context.Request.Headers["client-version"]!;
        
        var versionItem = new VersionItem(client, version, context.Connection.RemoteIpAddress!.ToString());
        if (!versionItem.IsValid)
        {
            return;
        }

        // A known key only updates its call count and addresses. New keys are added only while
        // fewer than 1000 are stored, so versions beyond that cap never become candidates.
        var key = versionItem.GetKey();
        if (_versionItems.ContainsKey(key))
        {
            var item = _versionItems[key];
            item.IncreaseCalls();
            item.AddAddress(context.Connection.RemoteIpAddress!.ToString());
        }
        else if (_versionItems.Count < 1000) // Only track the first 1000 client versions
        {
            _versionItems.TryAdd(key, versionItem);
        }
        
        // Among entries of the same client and environment, picks the highest Version, then
        // EnvironmentVersion. Candidates must be newer than the request (greater Version, or equal
        // Version with greater EnvironmentVersion) and have null NumberOfCalls and IpAddressCount.
        var upgradeVersion = _versionItems
            .OrderByDescending(item => item.Value.Version)
            .ThenByDescending(item => item.Value.EnvironmentVersion)
            .FirstOrDefault(item => item.Value.Client == versionItem.Client && item.Value.Environment == versionItem.Environment 
                                    && (item.Value.Version > versionItem.Version || (item.Value.EnvironmentVersion > versionItem.EnvironmentVersion && item.Value.Version == versionItem.Version))
                                    && item.Value.NumberOfCalls == null && item.Value.IpAddressCount == null);

        // FirstOrDefault yields a default pair when nothing matches.
        if (!upgradeVersion.Equals(default(KeyValuePair<string, VersionItem>)))
        {
            _logger.Verbose("Upgrade required for client {Client} with version {Version}. Upgrade to {UpgradeVersion}", versionItem.Client, versionItem.UnparsedVersion, upgradeVersion.Value.UnparsedVersion);
            context.Response.Headers.Append("UpgradeRequired", upgradeVersion.Value.UnparsedVersion);
        }
    }
    
    /// <summary>
    /// Static, so entries persist across requests for the process lifetime.
    /// </summary>
    private static ConcurrentDictionary<string, VersionItem> _versionItems = new();
}
