/*
 * Decides for each HTTP request whether rate limits admit it, then either passes it on or writes a
 * rejection response. Settings for each endpoint come from its metadata and are cached by
 * endpoint. For a checked request, the caller is resolved and AdmissionPlanner builds the buckets.
 * The limiter acquires all of them in one call, and empty buckets are logged before the decision
 * is applied. Anonymous callers whose downstream response is 401 are charged afterward against the
 * failed-authentication policy.
 */
using System.Collections.Concurrent;
using Weltetor.Wildcat.Shared.Warmup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Policy;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

public sealed class AdmissionControlMiddleware
{
    private const string UnmatchedRoute = "(unmatched)";
    private const string ClientHeader = "client";
    private const string ClientVersionHeader = "client-version";

    private readonly RequestDelegate _next;
    private readonly DistributedRateLimiter _limiter;
    private readonly DistributedRateLimitOptions _limits;
    private readonly IAdmissionPartitionResolver _resolver;
    private readonly RateLimitOverrideStore _overrides;
    private readonly AdmissionRejectionLog _rejectionLog;
    private readonly AdmissionControlOptions _options;
    private readonly ILogger _logger;
    /// <summary>
    /// Two requests racing on a new endpoint may both build an entry; TryAdd keeps whichever is
    /// stored first.
    /// </summary>
    private readonly ConcurrentDictionary<Endpoint, EndpointAdmission> _endpoints = new();

    public AdmissionControlMiddleware(RequestDelegate next, DistributedRateLimiter limiter, IOptions<DistributedRateLimitOptions> limits,
        IAdmissionPartitionResolver resolver, RateLimitOverrideStore overrides, AdmissionRejectionLog rejectionLog,
        IOptions<AdmissionControlOptions> options, ILogger logger)
    {
        _next = next;
        _limiter = limiter;
        _limits = limits.Value;
        _resolver = resolver;
        _overrides = overrides;
        _rejectionLog = rejectionLog;
        _options = options.Value;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        if (!_options.Enabled || IsExcludedRequest(context))
        {
            await _next(context);
            return;
        }

        var endpoint = context.GetEndpoint();
        // A request that matched no endpoint gets the shared Unmatched entry and is flagged
        // unmatched, which adds the anon-unmatched bucket for anonymous callers.
        var admission = endpoint is null ? EndpointAdmission.Unmatched : await GetEndpointAdmissionAsync(endpoint, context);

        if (admission.Excluded)
        {
            await _next(context);
            return;
        }

        // Runs only the authentication half of the endpoint's combined policy here, so the
        // resolver can see the caller's identity; nothing is authorized at this point.
        if (admission.AuthorizationPolicy is not null && context.RequestServices?.GetService<IPolicyEvaluator>() is { } evaluator)
        {
            await evaluator.AuthenticateAsync(admission.AuthorizationPolicy, context);
        }

        await AdmissionPrincipal.AuthenticateBearerAsync(context);
        var caller = _resolver.Resolve(context);
        var method = context.Request.Method;
        // The route hash covers method, path base and route template, so /orders/1 and /orders/2
        // share one loop key. The exact-request hash covers the concrete path and query and is
        // built only for GET, HEAD, PUT and DELETE.
        var request = new AdmissionRequest(
            AdmissionHash.Route(method, context.Request.PathBase.Value + admission.RouteTemplate),
            IsRepeatable(method) ? AdmissionHash.ExactRequest(method, context.Request.PathBase, context.Request.Path, context.Request.Query) : null,
            endpoint is null, admission.Callback, admission.ExtraPolicies);
        var buckets = AdmissionPlanner.Plan(caller, request, _overrides.GetPolicy, _options.TrustedClientIp);
        // Caller hashes include the address only when client IPs are trusted; a client abort
        // cancels the acquisition.
        var decision = await _limiter.AcquireManyAsync(buckets, CallerHashes(caller), context.RequestAborted);
        // Logged before the allow check, so buckets that ran empty under shadowed policies are
        // recorded even when the request proceeds.
        var loggedRejection = LogEmptyBuckets(context, caller, admission, buckets, decision);

        if (!decision.Allowed)
        {
            // The response label is "blocked", else the first enforced empty policy, else the
            // backend the limiter reported.
            await RateLimitResponse.WriteAsync(context, decision.RetryAfterSeconds, loggedRejection ?? decision.Backend, RejectionStatusCode(context));
            return;
        }

        await _next(context);

        // Only anonymous callers with a known address are charged, feeding the auth-failed policy
        // that the planner also checks for them.
        if (context.Response.StatusCode == StatusCodes.Status401Unauthorized && caller.RuleSet == AdmissionRuleSet.Anonymous && caller.Address is not null)
        {
            await ChargeFailedAuthenticationAsync(caller.Address);
        }
    }

    private static bool IsRepeatable(string method) =>
        HttpMethods.IsGet(method) || HttpMethods.IsHead(method) || HttpMethods.IsPut(method) || HttpMethods.IsDelete(method);

    private static string? RouteValue(HttpContext context, string name) =>
        context.Request.RouteValues.TryGetValue(name, out var value) ? value?.ToString() : null;

    private static void AddHash(List<string> hashes, string? hash)
    {
        if (hash is not null && !hashes.Contains(hash))
        {
            hashes.Add(hash);
        }
    }

    /// <summary>
    /// A prefix such as "/hc" excludes "/hc" and "/hc/ready" but not "/hcx"; a prefix ending in '/'
    /// matches anything under it. The path includes PathBase, so prefixes must include it too.
    /// </summary>
    private bool IsExcludedRequest(HttpContext context)
    {
        var request = context.Request;

        // CORS preflights, warmup calls, WebSocket upgrades and gRPC calls bypass admission
        // entirely.
        if (HttpMethods.IsOptions(request.Method)
            || WarmupRequestMarker.IsWarmupRequest(request)
            || context.WebSockets.IsWebSocketRequest
            || request.ContentType?.StartsWith("application/grpc", StringComparison.OrdinalIgnoreCase) is true)
        {
            return true;
        }

        var path = request.PathBase.Value + request.Path.Value;

        foreach (var prefix in _options.ExcludedPathPrefixes)
        {
            if (path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                (path.Length == prefix.Length || path[prefix.Length] == '/' || prefix.EndsWith('/')))
            {
                return true;
            }
        }

        return false;
    }

    private async ValueTask<EndpointAdmission> GetEndpointAdmissionAsync(Endpoint endpoint, HttpContext context)
    {
        if (_endpoints.TryGetValue(endpoint, out var cached))
        {
            return cached;
        }

        var metadata = endpoint.Metadata;
        // Endpoints marked NoAdmissionControl and SignalR hub endpoints are excluded and skip the
        // authorization policy lookup.
        var excluded = metadata.GetMetadata<NoAdmissionControlAttribute>() is not null || metadata.GetMetadata<HubMetadata>() is not null;
        AuthorizationPolicy? policy = null;

        if (!excluded && context.RequestServices?.GetService<IAuthorizationPolicyProvider>() is { } provider)
        {
            policy = await AuthorizationPolicy.CombineAsync(provider, metadata.GetOrderedMetadata<IAuthorizeData>(), metadata.GetOrderedMetadata<AuthorizationPolicy>());
        }

        var extraPolicies = new List<string>();

        foreach (var attribute in metadata.GetOrderedMetadata<AdmissionPolicyAttribute>())
        {
            // An unconfigured policy name is dropped with a warning, logged when the endpoint is
            // first cached, rather than failing requests.
            if (_limits.Policies.ContainsKey(attribute.PolicyName))
            {
                extraPolicies.Add(attribute.PolicyName);
            }
            else
            {
                _logger.Warning("Admission policy {Policy} on {Endpoint} is not configured and is ignored", attribute.PolicyName, endpoint.DisplayName);
            }
        }

        var admission = new EndpointAdmission(
            excluded,
            metadata.GetMetadata<ProviderCallbackAttribute>() is not null,
            (endpoint as RouteEndpoint)?.RoutePattern.RawText ?? endpoint.DisplayName ?? UnmatchedRoute,
            extraPolicies, policy);

        _endpoints.TryAdd(endpoint, admission);
        return admission;
    }

    private IReadOnlyList<string> CallerHashes(AdmissionCaller caller)
    {
        // Distinct, non-null caller identities, passed to the limiter alongside the buckets.
        var hashes = new List<string>(4);

        AddHash(hashes, caller.Account);
        AddHash(hashes, caller.Device);
        AddHash(hashes, caller.Integration);

        if (_options.TrustedClientIp) AddHash(hashes, caller.Address);

        return hashes;
    }

    /// <summary>
    /// Returns the rejection label, or null when no enforced bucket ran empty on a denied request.
    /// </summary>
    private string? LogEmptyBuckets(HttpContext context, AdmissionCaller caller, EndpointAdmission admission,
        IReadOnlyList<RateLimitBucket> buckets, RateLimitBatchDecision decision)
    {
        const string blocked = "blocked";
        string? loggedRejection = null;
        AdmissionRejectionContext? rejectionContext = null;

        if (decision.Blocked)
        {
            rejectionContext = RejectionContext(context, caller, admission);
            // A blocked decision is recorded once under the first known identity, in device,
            // integration, account, address order, with no records for single buckets.
            _rejectionLog.Record(blocked, caller.Device ?? caller.Integration ?? caller.Account ?? caller.Address ?? "unknown", true, rejectionContext);

            return blocked;
        }

        // decision.Empty lines up with buckets by index; the loop stops at the shorter list.
        for (var index = 0; index < buckets.Count && index < decision.Empty.Count; index++)
        {
            if (!decision.Empty[index]) continue;

            var bucket = buckets[index];
            // An empty bucket counts as a rejection only if its policy is enforced and the batch
            // was denied; shadowed or allowed empties are logged as not counted.
            var rejectionCounted = bucket.Policy.Enforce && !decision.Allowed;

            if (rejectionCounted)
            {
                loggedRejection ??= bucket.PolicyName;
            }

            rejectionContext ??= RejectionContext(context, caller, admission);
            _rejectionLog.Record(bucket.PolicyName, bucket.Key, rejectionCounted, rejectionContext);
        }

        return loggedRejection;
    }

    private AdmissionRejectionContext RejectionContext(HttpContext context, AdmissionCaller caller, EndpointAdmission admission)
    {
        return new(
            caller.RuleSet, context.Request.Method, admission.RouteTemplate,
            context.Request.Headers[ClientHeader].ToString(), context.Request.Headers[ClientVersionHeader].ToString(),
            RouteValue(context, "outletId"), RouteValue(context, "tenantId"), context.Request.Headers.UserAgent.ToString());
    }

    /// <summary>
    /// Example with PosVersion 3.2 and the matching client header: client-version "3.1.5", or a
    /// missing or unparseable one, gives 423, while "3.2" or "4.0" gives 429. Other clients, or no
    /// PosVersion, get 429.
    /// </summary>
    private int RejectionStatusCode(HttpContext context)
    {
        if (_options.PosVersion is null || context.Request.Headers[ClientHeader].ToString() != "weltetor go pos")
        {
            return StatusCodes.Status429TooManyRequests;
        }

        return Version.TryParse(context.Request.Headers[ClientVersionHeader].ToString(), out var version) && version >= _options.PosVersion
            ? StatusCodes.Status429TooManyRequests
            : StatusCodes.Status423Locked;
    }

    private async Task ChargeFailedAuthenticationAsync(string address)
    {
        try
        {
            var failures = new RateLimitBucket(AdmissionPolicies.AuthenticationFailed, address, _overrides.GetPolicy(AdmissionPolicies.AuthenticationFailed), false);
            // No cancellation token is passed because the response is already complete.
            await _limiter.ChargeAsync(failures, CancellationToken.None);
        }
        catch (Exception error)
        {
            // Limiter failures become a warning so a request that has already finished is not
            // turned into an error.
            _logger.Warning(error, "Failed authentication could not be charged to its rate limit");
        }
    }

    private sealed record EndpointAdmission(
        bool Excluded,
        bool Callback,
        string RouteTemplate,
        IReadOnlyList<string> ExtraPolicies,
        AuthorizationPolicy? AuthorizationPolicy)
    {
        /// <summary>
        /// Shared by every request that matched no endpoint.
        /// </summary>
        public static readonly EndpointAdmission Unmatched = new(false, false, UnmatchedRoute, [], null);
    }
}
