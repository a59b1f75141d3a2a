/*
 * An immutable record of one warmup step's name, outcome, duration and optional error text, as
 * collected by WarmupState.RecordStep.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Warmup;

public sealed class WarmupStepResult
{
    public WarmupStepResult(string name, WarmupStepOutcome outcome, TimeSpan duration, string? error = null)
    {
        Name = name;
        Outcome = outcome;
        Duration = duration;
        Error = error;
    }

    public string Name { get; }

    public WarmupStepOutcome Outcome { get; }

    public TimeSpan Duration { get; }

    public string? Error { get; }

    /// <summary>
    /// Rounds the duration to whole milliseconds and omits Error; a MongoDb step taking 1234.6 ms
    /// gives MongoDb 1235 ms followed by its outcome.
    /// </summary>
    public override string ToString()
    {
        return $"{Name} {Duration.TotalMilliseconds:0} ms {Outcome}";
    }
}
