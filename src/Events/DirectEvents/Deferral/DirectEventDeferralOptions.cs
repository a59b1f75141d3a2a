namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
///     Configuration options for deferred direct event dispatch.
/// </summary>
/// <remarks>
///     These map to the <c>DirectEventDeferral</c> configuration section and the
///     <c>WELTETOR_DIRECTEVENTDEFERRAL_*</c> environment variables.
/// </remarks>
public class DirectEventDeferralOptions
{
    /// <summary>
    /// Off by default, so deferral happens only when configuration turns it on.
    /// </summary>
    public bool Enabled { get; set; } = false;

    /// <summary>
    /// Maximum number of direct event batches held awaiting deferred dispatch. When the queue is full (or not currently
    /// accepting), dispatch falls back to the existing inline behavior.
    /// </summary>
    public int QueueCapacity { get; set; } = 2048;
}
