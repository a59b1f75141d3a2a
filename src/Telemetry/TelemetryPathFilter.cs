using System;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Decides whether a request path is left untraced, based on
/// <see cref="TelemetryOptions.ExcludedPaths"/>.
/// </summary>
public static class TelemetryPathFilter
{
    public static bool IsExcluded(PathString path, string[] excludedPaths)
    {
        if (!path.HasValue || excludedPaths == null)
        {
            return false;
        }

        for (var i = 0; i < excludedPaths.Length; i++)
        {
            // StartsWithSegments matches whole segments, so "/hc" matches "/hc/live" but not
            // "/hcx".
            if (path.StartsWithSegments(excludedPaths[i], StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }
}
