/*
 * Buffers the response body in memory for non-HTTP/2 requests and then copies it to the real
 * stream. The finally block puts the original stream back whatever happens downstream.
 */
using Microsoft.AspNetCore.Http;
using System.IO;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Middlewares;

public class ResponseRewindMiddleware
{
    private readonly RequestDelegate _next;

    public ResponseRewindMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext context)
    {
        // HTTP/2 requests bypass the buffering and write straight to the original body.
        if (context.Request.Protocol == "HTTP/2")
        {
            await _next(context);
            return;
        }
        var originalBody = context.Response.Body;

        try
        {
            using var memStream = new MemoryStream();
            context.Response.Body = memStream;

            await _next(context);
            // A 204 response returns without copying, so nothing is written to the original
            // stream.
            if (context.Response.StatusCode == 204)
            {
                //No content, nothing to do...
                return;
            }

            memStream.Position = 0;
            // The body is read to the end and the text discarded. Position is reset to 0 again
            // afterwards so that the copy starts at the first byte.
            new StreamReader(memStream).ReadToEnd();

            memStream.Position = 0;
            await memStream.CopyToAsync(originalBody);
        }
        finally
        {
            context.Response.Body = originalBody;
        }
    }
}
