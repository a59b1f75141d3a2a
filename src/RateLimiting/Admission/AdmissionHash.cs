/*
 * Builds short, stable partition keys by hashing newline-joined parts with SHA-256 and keeping the
 * first 20 lowercase hex characters, 80 bits.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

public static class AdmissionHash
{
    private const int Length = 20;

    public static string Of(params string[] parts) =>
        Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join('\n', parts))))[..Length];

    public static string Route(string method, string routeTemplate) => Of("route", method, routeTemplate);

    /// <summary>
    /// Paths are lowercased but query values are not. Pairs are sorted ordinally, so ?b=2&amp;a=1
    /// and ?a=1&amp;b=2 hash alike, and a repeated key adds one pair per value.
    /// </summary>
    public static string ExactRequest(string method, PathString pathBase, PathString path, IQueryCollection? query)
    {
        var normalizedPath = (pathBase.Value + path.Value).ToLowerInvariant();

        if (query is null || query.Count == 0)
        {
            return Of("request", method, normalizedPath);
        }

        var pairs = new List<string>(query.Count);

        foreach (var (key, values) in query)
        {
            foreach (var value in values)
            {
                pairs.Add($"{key}={value}");
            }
        }

        pairs.Sort(StringComparer.Ordinal);

        return Of("request", method, normalizedPath, string.Join('&', pairs));
    }
}
