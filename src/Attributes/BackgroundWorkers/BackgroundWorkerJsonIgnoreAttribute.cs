namespace Weltetor.Wildcat.Shared.Attributes.BackgroundWorkers;

/// <summary>
/// Applied to Command property members that are not required for a background worker job
/// to prevent them from being serialized by the background worker client.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class BackgroundWorkerJsonIgnoreAttribute : Attribute
{
}
