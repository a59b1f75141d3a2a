/*
 * Exception with an optional message; Json.NET rebuilds it through the message-only constructor.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class ForbiddenException : CustomException
{
    public ForbiddenException()
    {
    }

    [JsonConstructor]
    public ForbiddenException(string message)
        : base(message)
    {
    }
}
