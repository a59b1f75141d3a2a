/*
 * Exception with an optional message; Json.NET rebuilds it through the message constructor.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class UnauthorizedException : CustomException
{
    public UnauthorizedException()
    {
    }

    [JsonConstructor]
    public UnauthorizedException(string message)
        : base(message)
    {
    }
}
