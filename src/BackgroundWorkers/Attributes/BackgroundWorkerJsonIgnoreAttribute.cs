namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;

/// <summary>
/// Attribute to mark properties that should be ignored during serialization.
/// </summary>
/// <remarks>
/// Mark properties with <c>[BackgroundWorkerJsonIgnore]</c> to have them excluded from serialization.
/// </remarks>
[AttributeUsage(AttributeTargets.Property)]
public class BackgroundWorkerJsonIgnoreAttribute : Attribute
{
}
