/*
 * Turns HTTP request and response bodies into text for logging, capped at 131,072 characters with
 * a marker appended when cut. The request reader handles only seekable bodies and rewinds them
 * before and after reading, so later stages still see the whole body. The response reader rewinds
 * when it can and decompresses gzip or Brotli content first. Both return an empty string for a
 * null context or HTTP/2, and turn most failures into a descriptive string instead of an
 * exception.
 */
namespace Weltetor.Wildcat.Shared.Middlewares.Extensions;

using Weltetor.Wildcat.Shared.Middlewares.Interfaces;
using Microsoft.AspNetCore.Http;

public static class HttpContextExtensions
{
    // Caps the body copy and string materialization done when capturing
    // request/response bodies for structured logging.
    private const int MaxLoggedBodyChars = 128 * 1024;
    private const string TruncationMarker = "…[truncated]";

    public static async Task<string> GetRequestBodyAsync(this HttpContext context, IMiddlewareExceptionHandler middlewareExceptionHandler = null)
    {
        try
        {
            if (context == null)
            {
                return string.Empty;
            }

            // HTTP/2 bodies are not captured.
            if (HttpProtocol.IsHttp2(context.Request.Protocol))
            {
                return string.Empty;
            }

            // A non-seekable body could not be rewound after reading, which would leave nothing
            // for the rest of the pipeline, so it is skipped.
            if (!context.Request.Body.CanSeek)
            {
                return string.Empty;
            }

            context.Request.Body.Seek(0, SeekOrigin.Begin);
            var requestBody = await ReadBoundedAsync(context.Request.Body);
            // Rewinds again so the next reader of the request body starts at its first byte.
            context.Request.Body.Seek(0, SeekOrigin.Begin);
            return requestBody;
        }
        catch (Exception ex)
        {
            // With no handler, or one that declines, the failure text is returned in place of the
            // body; the bare throw keeps the original stack trace.
            if (middlewareExceptionHandler != null && middlewareExceptionHandler.ShouldThrowOnReadRequestBodyException(ex))
            {
                throw;
            }

            return $"Failed to get request body with {ex.GetType().Name}: {ex.Message}";
        }
    }

    public static string GetRequestQueryString(this HttpContext context)
    {
        return context.Request.QueryString.Value;
    }

    public static async Task<string> GetResponseBodyAsync(this HttpContext context)
    {
        try
        {
            if (context == null)
            {
                return string.Empty;
            }

            // HTTP/2 response bodies are not captured.
            if (HttpProtocol.IsHttp2(context.Request.Protocol))
            {
                return string.Empty;
            }

            if (context.Response.Body.CanSeek)
            {
                // A non-seekable response body is read from its current position; any exception
                // that raises becomes the failure text below.
                context.Response.Body.Position = 0;
            }

            // Handle gzip-compressed responses.
            var encoding = context.Response.Headers.ContentEncoding.ToString();
            // Matched as a case-insensitive substring of the whole Content-Encoding value, so gzip
            // wins when both gzip and br appear.
            if (encoding.Contains("gzip", StringComparison.OrdinalIgnoreCase))
            {
                // leaveOpen keeps the response stream usable after the decompressor is disposed.
                using (var gzip = new System.IO.Compression.GZipStream(context.Response.Body, System.IO.Compression.CompressionMode.Decompress, leaveOpen: true))
                {
                    return await ReadBoundedAsync(gzip);
                }
            }
            // Handle Brotli-compressed responses
            if (encoding.Contains("br", StringComparison.OrdinalIgnoreCase))
            {
                using (var brotli = new System.IO.Compression.BrotliStream(context.Response.Body, System.IO.Compression.CompressionMode.Decompress, leaveOpen: true))
                {
                    return await ReadBoundedAsync(brotli);
                }
            }

            return await ReadBoundedAsync(context.Response.Body);
        }
        catch (Exception ex)
        {
            return $"Failed to get response body with {ex.GetType().Name}: {ex.Message}";
        }
    }

    // Reads a stream as text but stops once MaxLoggedBodyChars (plus the
    // truncation marker) accumulates, so a multi-MB body never becomes a
    // multi-MB string before being trimmed.
    private static async Task<string> ReadBoundedAsync(System.IO.Stream stream)
    {
        // leaveOpen stops disposal of the reader from closing the underlying stream, which the
        // request path seeks again afterwards.
        using var reader = new StreamReader(stream, System.Text.Encoding.UTF8, detectEncodingFromByteOrderMarks: false, bufferSize: 4096, leaveOpen: true);
        var buffer = new char[4096];
        var builder = new System.Text.StringBuilder();
        try
        {
            int read;
            while ((read = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                // Example: a 200,000-character body, read in full 4,096-character chunks, reaches
                // 131,072 characters after 32 reads; the marker is appended and reading stops,
                // giving 131,084 characters. Because the loop breaks at the cap, remaining never
                // goes negative.
                var remaining = MaxLoggedBodyChars - builder.Length;
                var take = Math.Min(read, remaining);
                builder.Append(buffer, 0, take);
                if (builder.Length >= MaxLoggedBodyChars)
                {
                    builder.Append(TruncationMarker);
                    break;
                }
            }
        }
        catch (InvalidDataException)
        {
            // A truncated or corrupt stream returns what was read so far.
            builder.Append(TruncationMarker);
        }
        catch (IOException)
        {
            // As with corrupt data, an I/O failure yields the partial text plus the marker rather
            // than an exception.
            builder.Append(TruncationMarker);
        }
        return builder.ToString();
    }
}
