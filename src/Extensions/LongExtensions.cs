/*
 * Packs a long and an optional salt into the sixteen bytes of a Guid.
 */
using System;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class LongExtensions
{
    public static Guid? TryGetGuid(this long number, long salt = 0)
    {
        var bytesToUse = new byte[16];
        // Number fills bytes 0–7 and salt bytes 8–15.
        if (BitConverter.TryWriteBytes(bytesToUse, number) && BitConverter.TryWriteBytes(bytesToUse.AsSpan(8), salt))
        {
            return new Guid(bytesToUse);
        }

        return null;
    }
}
