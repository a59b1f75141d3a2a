/*
 * RequestException whose ResponseCode is always default(HttpStatusCode), numeric 0, which no
 * HttpStatusCode member defines; only the message and the optional response object vary.
 */
using System.Net;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class ResponseStatusNoneException : RequestException
{
    public ResponseStatusNoneException()
    {
    }

    public ResponseStatusNoneException(string message)
        : base(default(HttpStatusCode), message, null)
    {
    }

    [JsonConstructor]
    public ResponseStatusNoneException(string message, object responseObject)
        : base(default(HttpStatusCode), message, responseObject)
    {
    }
}
