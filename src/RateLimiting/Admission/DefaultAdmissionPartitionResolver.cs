using System.Net;
using System.Security.Claims;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.Net.Http.Headers;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>The standard caller precedence, every partition a hash and every caller carrying its remote address hash: an unauthenticated caller is internal (a configured network source, unforwarded) or anonymous; an API token identity is an integration; a basic credential is internal; an authenticated caller of no user id is a callback; otherwise an account, keyed by a header client id when present, else by the remote address and user agent.</summary>
public sealed class DefaultAdmissionPartitionResolver : IAdmissionPartitionResolver
{
    /// <summary>The user-supplied header identifying the client; accepted only as a non-empty GUID.</summary>
    public const string ClientIdHeader = "clientid";

    private const string ForwardedForHeader = "X-Forwarded-For";

    private const string OriginalForHeader = "X-Original-For";

    private readonly IReadOnlyList<IPNetwork> _internalNetworks;

    public DefaultAdmissionPartitionResolver(IOptions<AdmissionControlOptions> options)
    {
        List<IPNetwork> networks = new();

        foreach (string source in options.Value.InternalNetworks)
        {
            networks.Add(IPNetwork.Parse(source));
        }

        _internalNetworks=networks;
    }

    public AdmissionCaller Resolve(HttpContext context)
    {
        IPAddress? remote = context.Connection.RemoteIpAddress;

        // Mapping IPv4-mapped IPv6 back to IPv4 makes the address hash and the network match agree
        // whichever socket family accepted the connection.
        if (remote?.IsIPv4MappedToIPv6==true)
        {
            remote=remote.MapToIPv4();
        }

        string? remoteHash = remote == null ? null: AdmissionHash.Of("address", remote.ToString());
        ClaimsPrincipal? principal = AdmissionPrincipal.Of(context);

        if (principal?.Identity?.IsAuthenticated!=true)
        {
            // Both unauthenticated outcomes still carry the remote address hash, so anonymous
            // callers are partitioned per address.
            return IsInternal(context, remote) ? new AdmissionCaller(AdmissionRuleSet.Internal, false, null, null, false, null, remoteHash): new AdmissionCaller(AdmissionRuleSet.Anonymous, false, null, null, false, null, remoteHash);
        }

        foreach (ClaimsIdentity identity in principal.Identities)
        {
            if (!identity.IsAuthenticated)
            {
                continue;
            }

            // Identities are checked in order, so the first authenticated API token or Basic
            // identity decides; an API token with no name identifier falls through to the later
            // checks.
            if (identity.AuthenticationType=="ApiToken")
            {
                string? outletId = identity.FindFirst(ClaimTypes.NameIdentifier)?.Value;

                if (!string.IsNullOrEmpty(outletId))
                {
                    return new AdmissionCaller(AdmissionRuleSet.Public, true, null, null, false, AdmissionHash.Of("integration", outletId), remoteHash);
                }
            }

            if (identity.AuthenticationType=="Basic")
            {
                return new AdmissionCaller(AdmissionRuleSet.Internal, true, null, null, false, null, remoteHash);
            }
        }

        // The user id is taken from user_id, then the name identifier, then sub; the first present
        // wins.
        string? userId = principal.FindFirst("user_id")?.Value ?? principal.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? principal.FindFirst("sub")?.Value;

        if (string.IsNullOrEmpty(userId))
        {
            // An authenticated principal with none of these ids is treated as a provider callback.
            return new AdmissionCaller(AdmissionRuleSet.Callback, true, null, null, false, null, remoteHash);
        }

        string accountHash = AdmissionHash.Of("account", userId);

        // An empty GUID is rejected so a zeroed header cannot collapse every device onto one
        // partition.
        if (Guid.TryParse(context.Request.Headers[ClientIdHeader].ToString(), out Guid clientId) && clientId!=Guid.Empty)
        {
            return new AdmissionCaller(AdmissionRuleSet.Private, true, accountHash, AdmissionHash.Of("device", userId, clientId.ToString("N")), false, null, remoteHash);
        }

        string userAgent = context.Request.Headers[HeaderNames.UserAgent].ToString();

        // Without a client id the device key falls back to address and user agent, with an empty
        // address when none is known, and the caller is flagged as so derived.
        return new AdmissionCaller(AdmissionRuleSet.Private, true, accountHash, AdmissionHash.Of("device", userId, (remote!=null ? remote.ToString(): string.Empty), userAgent), true, null, remoteHash);
    }

    /// <summary>Internal traffic is recognised only on the configured network sources and only where no forwarding header can mask the originating caller; with no networks configured it is never recognised.</summary>
    private bool IsInternal(HttpContext context, IPAddress? remote)
    {
        // Any forwarding header disqualifies internal status, because the remote address would
        // then be a proxy rather than the originating caller.
        if (remote==null || _internalNetworks.Count==0 || context.Request.Headers.ContainsKey(ForwardedForHeader) || context.Request.Headers.ContainsKey(OriginalForHeader))
        {
            return false;
        }

        foreach (IPNetwork network in _internalNetworks)
        {
            if (network.Contains(remote))
            {
                return true;
            }
        }

        return false;
    }
}
