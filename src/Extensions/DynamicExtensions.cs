/*
 * Tests whether a dynamic object has a named member, checking expando objects by dictionary key.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class DynamicExtensions
{
    public static bool HasProperty(dynamic settings, string name)
    {
        if (settings is ExpandoObject)
        {
            return ((IDictionary<string, object>) settings).ContainsKey(name);
        }

        // Reflection matches public properties only, not fields.
        return settings.GetType().GetProperty(name) != null;
    }
}
