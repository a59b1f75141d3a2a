/*
 * Settings whose validity check rejects only a negative byte threshold; zero passes and the flags
 * are never checked.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions;

public class AllocationTrackingOptions : IConfigOptions
{
    public bool Enabled { get; set; }
    public long ThresholdBytes { get; set; }
    public bool IncludeResponseHeader { get; set; }

    public bool IsValid()
    {
        return ThresholdBytes >= 0;
    }
}
