using Weltetor.Wildcat.Shared;

namespace Weltetor.Wildcat.Shared.Warmup;

/// <summary>
/// Configuration for the host warmup, bound from the <c>Warmup</c> section.
/// </summary>
public class WarmupOptions 
{
    public const string SectionName = "Warmup";

    /// <summary>
    /// Runs the steps once at startup when the service starts.
    /// </summary>
    public bool Enabled { get; set; } = false;

    /// <summary>
    /// Caps the whole warmup run: steps still running past this are cancelled and reported as
    /// timed out.
    /// </summary>
    public TimeSpan Timeout { get; set; } = DefaultTimeout;

    /// <summary>
    /// When a step faults or times out, report readiness as degraded instead of unhealthy.
    /// Set this false to make warmup failures hard failures.
    /// </summary>
    public bool FailOpen { get; set; } = true;

    /// <summary>
    /// Per-step switches: a step not listed runs, a step listed as false is skipped.
    /// Keys match <see cref="IWarmupStep.Name"/>, case-insensitively.
    /// </summary>
    public Dictionary<string, bool> Steps { get; set; } = new();
    
    
    /// <summary>
    /// Whether a named step should run: enabled unless the service explicitly listed it here as
    /// false. Matches names case-insensitively.
    /// </summary>
    public bool IsStepEnabled(string? name)
    {
        // A null or empty name, or a null Steps dictionary, never disables a step.
        if (string.IsNullOrEmpty(name) || Steps is null)
            return true;
        
        // Linear scan so matching is case-insensitive whatever comparer the bound dictionary uses;
        // if two keys differ only by case, the first one enumerated wins.
        foreach (var entry in Steps)
        {
            if (string.Equals(entry.Key, name, StringComparison.OrdinalIgnoreCase))
                return entry.Value;
        }

        return true;
    }

    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(20);
}
