using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.Warmup;

/// <summary>
/// Marks the HTTP calls warmup makes, so the receiving side can recognise them.
///
/// The header carries a random token that only this assembly mints
/// (<see cref="RandomNumberGenerator"/>, 16 bytes, generated once per process), and the check is
/// for that exact token, compared in constant time, never for the header's mere presence.
/// </summary>
public static class WarmupRequestMarker
{
    public const string HeaderName = "X-Weltetor-Warmup";

    /// <summary>
    /// Stored as the ASCII bytes of the 32-character hex form, so the header value and the
    /// comparison bytes are the same.
    /// </summary>
    private static readonly byte[] _token =
        Encoding.ASCII.GetBytes(Convert.ToHexString(RandomNumberGenerator.GetBytes(16)));

    /// <summary>
    /// Marks an outgoing request as warmup traffic, replacing any copy of the header a caller
    /// already put there.
    /// </summary>
    public static void Mark(HttpRequestMessage request)
    {
        if (request is null)
            throw new ArgumentNullException(nameof(request));

        // Removing first means the request carries exactly one value, which the single-value check
        // in IsWarmupRequest requires.
        request.Headers.Remove(HeaderName);
        request.Headers.TryAddWithoutValidation(HeaderName, Encoding.ASCII.GetString(_token));
    }

    public static bool IsWarmupRequest(HttpRequest? request)
    {
        // Several values or a repeated header are rejected instead of picking one.
        if (request is null || !request.Headers.TryGetValue(HeaderName, out var values) || values.Count != 1)
            return false;

        var presented = values[0];
        // The length check comes first because FixedTimeEquals returns false for arrays of
        // different lengths, and it avoids encoding obviously wrong input; only the length is
        // exposed by timing.
        if (presented is null || presented.Length != _token.Length)
            return false;

        return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(presented), _token);
    }
}
