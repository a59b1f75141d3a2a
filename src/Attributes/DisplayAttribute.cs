/*
 * Holds a settable display name and sort order for any target, read back through plain getter
 * methods.
 */
namespace Weltetor.Wildcat.Shared.Attributes;

/// <summary>
/// Emulate System.ComponentModel.DataAnnotations.DisplayAttribute with ShortName ignored 
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class DisplayAttribute : Attribute
{
    public string Name { get; set; } = default!;
    public int Order { get; set; }

    public string GetName() => Name;
    public int GetOrder() => Order;
}
