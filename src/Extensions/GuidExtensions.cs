using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Provides extension methods for working with GUIDs.
/// </summary>
public static class GuidExtensions
{
    /// <summary>
    /// Merges two GUIDs into a single GUID by performing an XOR operation on each corresponding byte of the GUIDs.
    /// </summary>
    /// <param name="guid">The first GUID.</param>
    /// <param name="otherGuid">The second GUID.</param>
    /// <returns>A new GUID that represents the merged value of the two input GUIDs.</returns>
    public static Guid MergeGuid(this Guid guid, Guid otherGuid)
    {
        // XOR is symmetric, so swapping the two GUIDs gives the same result, and merging a GUID
        // with itself gives the empty GUID.
        var bytes = guid.ToByteArray();
        var otherBytes = otherGuid.ToByteArray();
        Span<byte> mergedBytes = stackalloc byte[bytes.Length];

        for (var i = 0; i < bytes.Length; i++)
        {
            mergedBytes[i] = (byte)(bytes[i] ^ otherBytes[i]);
        }

        return new Guid(mergedBytes);
    }

    /// <summary>
    /// Converts a string to a GUID.
    /// </summary>
    /// <param name="data">The input string.</param>
    /// <returns>The GUID representing the input string.</returns>
    public static Guid StringToGuid(this string data)
    {
        // The hash is over the UTF-16 bytes of the string, so the same text always gives the same
        // GUID; a null string throws.
        var hash = MD5.HashData(MemoryMarshal.AsBytes(data.AsSpan()));

        // Set the version number to 3 (hash-based)
        hash[6] = (byte)((hash[6] & 0x0F) | 0x30);
        // Set the variant to indicate the Leach-Salz variant
        hash[8] = (byte)((hash[8] & 0x3F) | 0x80);

        // The Guid byte constructor reads the first groups little-endian, so the printed version
        // digit can differ from the byte written above.
        return new Guid(hash);
    }
}
