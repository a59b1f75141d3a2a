/*
 * Checks that a request body matches a given HMAC-SHA256 hex digest under the given key, and
 * leaves the body readable again.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.Authentication.Services.Hmac;

public class HmacValidationService
{
    public static async Task<bool> IsHmacValidAsync(HttpRequest request, byte[] hmacKey, string? incomingHmacHash)
    {
        // Buffering, plus resetting the position before and after hashing, lets later readers see
        // the whole body.
        request.EnableBuffering();
        request.Body.Position = 0;
        
        var computedHmacHash = BitConverter.ToString(await ComputeHashAsync(request.Body, hmacKey)).Replace("-", string.Empty).ToLower();
        request.Body.Position = 0;
        if (incomingHmacHash is null) return false;
        // The incoming hex is lowercased to match the computed form; FixedTimeEquals compares in
        // constant time and gives false when lengths differ.
        return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(computedHmacHash), Encoding.UTF8.GetBytes(incomingHmacHash.ToLower()));
    }

    private static async Task<byte[]> ComputeHashAsync(Stream body, byte[] key)
    {
        using var hmac = new HMACSHA256(key);
        return await hmac.ComputeHashAsync(body);
    }
}
