/*
 * Holds operator overrides for named rate-limit policies and merges them onto the configured
 * limits whenever a policy is requested. The overrides are read from the limiter's store as JSON
 * values keyed by policy name. GetPolicy starts a background refresh at most once per interval,
 * guarded by an interlocked flag, and reads whatever dictionary snapshot was last swapped in. A
 * refresh builds a new dictionary and replaces the field wholesale, and a failed read keeps the
 * previous overrides. The "*" entry contributes only its Enforce flag, for every policy.
 */
using System.Text.Json;

using Microsoft.Extensions.Options;

using Serilog;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>
/// How an operator throttles or disables a policy at runtime, in seconds rather than
/// a redeploy: intent under incident. Deliberately small; this is a pressure valve,
/// not a traffic management plane. Optional expiry so an emergency throttle cannot
/// outlive the emergency.
/// </summary>
/// <remarks>
/// An invalid override is ignored rather than applied.
/// </remarks>
public sealed class RateLimitOverrideStore
{
    /// <summary>
    /// Key for an override covering every policy, of which GetPolicy uses only Enforce.
    /// </summary>
    public const string AllPolicies = "*";

    private static readonly JsonSerializerOptions _json = new() { PropertyNameCaseInsensitive = true };

    private readonly DistributedRateLimiter _limiter;
    private readonly DistributedRateLimitOptions _limits;

    private readonly RateLimitMetrics _metrics;
    private readonly TimeProvider _time;
    private readonly ILogger _logger;
    private readonly TimeSpan _refreshInterval;
    /// <summary>
    /// Replaced, never mutated, so a reader that copies the reference sees a consistent map while a
    /// refresh runs.
    /// </summary>
    private IReadOnlyDictionary<string, PolicyOverride> _overrides = new Dictionary<string, PolicyOverride>();
    /// <summary>
    /// MinValue makes the very first GetPolicy call due for a refresh.
    /// </summary>
    private DateTimeOffset _nextRefresh = DateTimeOffset.MinValue;
    /// <summary>
    /// 1 while a background refresh is in flight and 0 otherwise, changed only through Interlocked.
    /// </summary>
    private int _refreshing;

    public RateLimitOverrideStore(
        DistributedRateLimiter limiter,
        IOptions<DistributedRateLimitOptions> limits,
        IOptions<AdmissionControlOptions> options,
        RateLimitMetrics metrics,
        TimeProvider time,
        ILogger logger)
    {
        _limiter = limiter;
        _limits = limits.Value;
        _metrics = metrics;
        _time = time;
        _logger = logger;
        _refreshInterval = TimeSpan.FromSeconds(options.Value.OverrideRefreshSeconds);
    }
    /// <summary>The limits in force for a policy, with any operator override applied.</summary>
    public RateLimitPolicy GetPolicy(string policyName)
    {
        // Does not wait for the refresh, so this call uses the overrides already loaded.
        RefreshIfDue();

        RateLimitPolicy policy = _limits.GetPolicy(policyName);
        // Read once so that both lookups below use the same snapshot.
        IReadOnlyDictionary<string, PolicyOverride> overrides = _overrides;
        long seconds = _time.GetUtcNow().ToUnixTimeSeconds();

        if (overrides.TryGetValue(policyName, out PolicyOverride? specific) && specific.IsActive(seconds))
        {
            policy = policy.With(specific.TokensPerSecond, specific.BurstCapacity, specific.Enforce);
        }

        // Applied after the specific override, so an active "*" Enforce value wins over the
        // policy's own override.
        if (overrides.TryGetValue(AllPolicies, out PolicyOverride? shared) && shared.IsActive(seconds) && shared.Enforce.HasValue)
        {
            policy = policy.With(null, null, shared.Enforce);
        }

        return policy;
    }
    /// <summary>Read overrides from Valkey now. Exposed for startup warming and tests.</summary>
    public async Task RefreshAsync(CancellationToken cancellationToken)
    {
        // Set before the read so that a failed read also waits a full interval instead of retrying
        // on every request.
        _nextRefresh = _time.GetUtcNow() + _refreshInterval;
        IReadOnlyDictionary<string, string> raw;
        // Cancellation propagates to the caller, while any other failure is counted, logged and
        // leaves the old overrides in force.
        try
        {
            raw = await _limiter.GetOverridesAsync(cancellationToken);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _metrics.OverrideReadFailed();
            _logger.Warning(
                exception,
                "Rate limit overrides for {RateLimitNamespace} could not be read; keeping the last known overrides",
                _limits.Namespace);
            return;
        }

        Dictionary<string, PolicyOverride> next = new(StringComparer.Ordinal);
        foreach ((string policy, string value) in raw)
        {
            // "*" is not a configured policy name, so it is exempt from this check.
            if (policy != AllPolicies && !_limits.Policies.ContainsKey(policy))
            {
                _logger.Warning(
                    "Rate limit override for unknown policy {Policy} in {RateLimitNamespace} ignored",
                    policy,
                    _limits.Namespace);
                continue;
            }

            PolicyOverride? parsed = Parse(value);
            // && binds tighter than ||. A failed parse is rejected for any key, but the validity
            // check against the configured limits runs only for named policies, never for "*".
            if (parsed is null || policy != AllPolicies
                && !_limits.GetPolicy(policy).With(parsed.TokensPerSecond, parsed.BurstCapacity, parsed.Enforce).IsValid())
            {
                _logger.Warning(
                    "Invalid rate limit override for {Policy} in {RateLimitNamespace} ignored",
                    policy,
                    _limits.Namespace);
                continue;
            }

            next[policy] = parsed;
        }

        // Logs only when the set of overridden names changes, so a new value under the same names
        // is applied silently.
        if (!SameKeys(_overrides, next))
        {
            _logger.Information(
                "Rate limit overrides for {RateLimitNamespace} changed: {Policies}",
                _limits.Namespace,
                string.Join(",", next.Keys));
        }

        _overrides = next;
    }

    private static PolicyOverride? Parse(string json)
    {
        try
        {
            // Names match case-insensitively, and a JSON null literal yields null, which the
            // caller rejects like malformed JSON.
            return JsonSerializer.Deserialize<PolicyOverride>(json, _json);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Equal counts plus every key of first found in second means equal key sets.
    /// </summary>
    private static bool SameKeys(
        IReadOnlyDictionary<string, PolicyOverride> first,
        IReadOnlyDictionary<string, PolicyOverride> second)
    {
        if (first.Count != second.Count)
        {
            return false;
        }
        foreach (string key in first.Keys)
        {
            if (!second.ContainsKey(key))
            {
                return false;
            }
        }
        return true;
    }

    private void RefreshIfDue()
    {
        DateTimeOffset now = _time.GetUtcNow();
        // The compare-exchange from 0 to 1 lets only one caller start a refresh, and the others
        // keep the current overrides.
        if (now < _nextRefresh || Interlocked.CompareExchange(ref _refreshing, 1, 0) != 0)
        {
            return;
        }

        // Moves the deadline forward now, so callers arriving while the refresh runs do not queue
        // another.
        _nextRefresh = now + _refreshInterval;
        // Fire-and-forget keeps the store read off the request path, and the finally block
        // releases the flag even if RefreshAsync throws.
        _ = Task.Run(async () =>
        {
            try
            {
                await RefreshAsync(CancellationToken.None);
            }
            finally
            {
                Interlocked.Exchange(ref _refreshing, 0);
            }
        });
    }
    /// <summary>
    /// Deserialized from one stored JSON value, with any member left null passed to With as null.
    /// </summary>
    public sealed class PolicyOverride
    {
        public double? TokensPerSecond { get; set; }

        public int? BurstCapacity { get; set; }

        /// <summary>`false` downgrades a policy to observe-only: telemetry still flows.</summary>
        public bool? Enforce { get; set; }

        /// <summary>Unix seconds; past this the override is ignored.</summary>
        public long? ExpiresAt { get; set; }

        /// <summary>
        /// The comparison is strict, so ExpiresAt 100 is active at second 99 and inactive from 100,
        /// and a null expiry never lapses.
        /// </summary>
        public bool IsActive(long unixSeconds) => ExpiresAt is null || ExpiresAt > unixSeconds;
    }
}
