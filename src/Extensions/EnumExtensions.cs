using System;
using System.Linq;
using System.Reflection;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Provides extension methods for enum types.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Gets the display name of the enum value.
    /// </summary>
    /// <param name="enumValue">The enum value.</param>
    /// <returns>The display name of the enum value.</returns>
    public static string GetDisplayName(this Enum enumValue)
    {
        // A value with no named member, such as an undefined number or a flags combination, makes
        // First throw.
        var displayAttribute = enumValue.GetType().GetMember(enumValue.ToString())
            .First()
            .GetCustomAttribute<Shared.Attributes.DisplayAttribute>();

        // Falls back to the member name when no display attribute or name is present.
        return displayAttribute?.GetName() ?? enumValue.ToString();
    }
}
