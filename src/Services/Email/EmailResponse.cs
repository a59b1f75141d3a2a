/*
 * Outcome of a send, carrying the provider's HTTP status code.
 */
using System.Net;

namespace Weltetor.Wildcat.Shared.Services.Email
{
    public class EmailResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }
    }
}
