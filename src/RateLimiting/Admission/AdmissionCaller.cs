namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>
/// The inbound caller as the admission layer sees it — the authentication verdict plus the
/// scope identities the named buckets partition on. Plain data, no behaviour.
/// </summary>
/// <param name="RuleSet">The rule set that applies to the request.</param>
/// <param name="Authenticated">Whether a caller was authenticated on this request.</param>
/// <param name="Account">The caller's account, else <see langword="null"/>.</param>
/// <param name="Device">The caller's device identity, else <see langword="null"/>.</param>
/// <param name="DeviceFromAddress">When <see langword="true"/>, the device identity is the caller's
/// source address.</param>
/// <param name="Integration">The caller's integration identity, else <see langword="null"/>.</param>
/// <param name="Address">The origin network address, else <see langword="null"/>.</param>
public sealed record AdmissionCaller(
    AdmissionRuleSet RuleSet,
    bool Authenticated,
    string? Account = null,
    string? Device = null,
    bool DeviceFromAddress = false,
    string? Integration = null,
    string? Address = null);
