/*
 * Names notification channels; Email, declared first, is the zero default.
 */
using System.Diagnostics.CodeAnalysis;

namespace Weltetor.Wildcat.Shared.Enums
{
    [SuppressMessage("Naming", "CA1720:Identifier contains type name")]
    public enum NotificationChannels
    {
        Email,
        Sms
    }
}
