using System;
using Hangfire.Common;
using Hangfire.Server;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Resolvers;

/// <summary>
/// Resolves serialized jobs that still carry the legacy Weltetor.Wildcat.* namespace strings.
/// </summary>
public static class LegacyNamespaceTypeResolver
{
    /// <summary>
    /// Rewrites run in this order, each on the output of the last. The assembly rewrite must come
    /// first. Otherwise the second entry would turn ", Weltetor.Wildcat.MessageQueue" into ",
    /// Weltetor.Wildcat.Shared.MessageQueue".
    /// </summary>
    private static readonly (string from, string to)[] Rewrites =
    {
        (", Weltetor.Wildcat.MessageQueue", ", Weltetor.Wildcat.Shared"),
        ("Weltetor.Wildcat.MessageQueue", "Weltetor.Wildcat.Shared.MessageQueue"),
        ("Weltetor.Wildcat.Domain.Abstractions", "Weltetor.Wildcat.Shared"),
    };

    public static Type Resolve(string typeName)
    {
        if (!string.IsNullOrEmpty(typeName))
        {
            foreach (var (from, to) in Rewrites)
            {
                if (typeName.Contains(from))
                {
                    typeName = typeName.Replace(from, to);
                }
            }
        }

        // Null or empty names pass unchanged to Hangfire's default resolver.
        return TypeHelper.DefaultTypeResolver(typeName);
    }
}
