using System;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Provides extension methods for the <see cref="GiftCardTemplates"/> enum.
/// </summary>
public static class GiftCardTemplatesExtensions
{
    /// <summary>
    /// Built once at type load as the union of every declared member.
    /// </summary>
    private static readonly GiftCardTemplates _definedTemplates = GetDefinedTemplates();

    /// <summary>
    /// Determines whether only one flag is set in the given value.
    /// </summary>
    /// <param name="value">The <see cref="GiftCardTemplates"/> value to check.</param>
    /// <returns><c>true</c> if only one flag is set; otherwise, <c>false</c>.</returns>
    public static bool IsOneFlagSet(this GiftCardTemplates value)
    {
        // Zero is not a power of two, so None never counts as one flag.
        return value.HasOnlyKnownFlags() && long.IsPow2((long)value);
    }

    /// <summary>
    /// Determines whether the given value has only defined gift card template flags set.
    /// </summary>
    /// <param name="value">The <see cref="GiftCardTemplates"/> value to check.</param>
    /// <returns><c>true</c> if only defined template flags are set; otherwise, <c>false</c>.</returns>
    public static bool HasOnlyKnownFlags(this GiftCardTemplates value)
    {
        // Any bit outside the union of declared members makes the value unknown.
        return ((long)value & ~(long)_definedTemplates) == 0;
    }

    private static GiftCardTemplates GetDefinedTemplates()
    {
        var definedTemplates = GiftCardTemplates.None;

        foreach (var template in Enum.GetValues<GiftCardTemplates>())
        {
            definedTemplates |= template;
        }

        return definedTemplates;
    }
}
