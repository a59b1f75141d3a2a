/*
 * Lists online payment providers; None comes first, so an unset field reads as None.
 */
using System.Diagnostics.CodeAnalysis;

namespace Weltetor.Wildcat.Shared.Enums
{
    [SuppressMessage("Naming", "CA1720:Identifier contains type name")]
    public enum OnlinePaymentProviders
    {
        None,
        Adyen,
        Surfboard
    }
}
