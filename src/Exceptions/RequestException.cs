/*
 * Exception carrying an HTTP status code and an optional response object along with its message.
 * The two-argument constructor passes a null response object; the parameterless one leaves
 * ResponseCode at 0 and ResponseObject null.
 */
using System.Net;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class RequestException : CustomException
{
    public RequestException()
    {
    }

    public RequestException(HttpStatusCode responseCode, string message)
        : this(responseCode, message, null)
    {
    }

    [JsonConstructor]
    public RequestException(HttpStatusCode httpStatusCode, string message, object responseObject)
        : base(message)
    {
        ResponseCode = httpStatusCode;
        ResponseObject = responseObject;
    }

    public object ResponseObject { get; }
    public HttpStatusCode ResponseCode { get; }
}
