/*
 * String helpers for blank checks, character filtering, SHA256 hex hashing and building Guids that
 * depend only on normalized text.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class StringExtensions
{
    public static bool IsNullEmptyOrWhiteSpace(this string str)
    {
        return string.IsNullOrWhiteSpace(str);
    }

    public static string StripSpecialCharacters(this string str, bool allowSpaces = false)
    {
        // remove special characters
        var builder = new StringBuilder();
        // Only ASCII digits and letters, dot, underscore and, when allowSpaces is set, the plain
        // space are kept: "a-b c!" gives "abc", or "ab c" with spaces allowed.
        foreach (var c in str)
            if (c >= '0' && c <= '9' ||
                c >= 'A' && c <= 'Z' ||
                c >= 'a' && c <= 'z' ||
                c == '.' ||
                c == '_' ||
                allowSpaces && c == ' ')
                builder.Append(c);

        return builder.ToString();
    }

    /// <summary>
    /// Keeps only printable ASCII from space through tilde, so tabs, newlines and every non-ASCII
    /// character are removed.
    /// </summary>
    public static string StripNonASCII(this string str)
    {
        //str is the string you want to strip special characters from
        return Regex.Replace(str, @"[^\u0020-\u007E]", string.Empty);
    }

    /// <summary>
    ///     Hashes a given value using SHA256 returning the hashed string.
    /// </summary>
    public static string ToSHA256String(this string value)
    {
        var builder = new StringBuilder();

        using (var hash = SHA256.Create())
        {
            var enc = Encoding.UTF8;
            var result = hash.ComputeHash(enc.GetBytes(value));

            // "x2" writes two lowercase hex digits per byte, so the 32-byte digest always becomes
            // 64 characters.
            foreach (var b in result)
                builder.Append(b.ToString("x2"));
        }

        return builder.ToString();
    }

    public static Guid ToDeterministicGuid(this string value)
    {
        if (string.IsNullOrEmpty(value))
            throw new ArgumentNullException(nameof(value), "Value cannot be null or empty.");

        // Trimming and lowercasing first make " Abc" and "abc" map to the same Guid; the 16-byte
        // MD5 digest fills the Guid exactly.
        var normalizedString = value.Trim().ToLowerInvariant();

        var hash = MD5.HashData(Encoding.UTF8.GetBytes(normalizedString));

        return new Guid(hash);
    } 
}
