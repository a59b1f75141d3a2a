namespace Weltetor.Wildcat.Shared.Middlewares.Helpers;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

/// <summary>
/// Detects long-lived connections (WebSocket / connection upgrade) whose observed
/// "latency" is the connection lifetime rather than request latency.
/// </summary>
internal static class LongRunningRequest
{
    private const string WebSocketProtocol = "websocket";

    /// <summary>
    /// True when the request is attempting (or has completed) a connection upgrade/WebSocket
    /// handshake. Covers RFC 6455 and RFC 8441 (h2/h3 extended CONNECT).
    /// </summary>
    public static bool IsConnectionUpgrade(HttpContext context)
    {
        // Each check covers a different transport: the ASP.NET Core WebSocket check, the raw
        // HTTP/1.1 headers, and extended CONNECT for h2/h3.
        if (context.WebSockets.IsWebSocketRequest)
        {
            return true;
        }

        var headers = context.Request.Headers;

        // Explicit upgrade handshake (HTTP/1.1).
        if (headers.Upgrade.Count > 0 &&
            string.Equals((string)headers.Upgrade, WebSocketProtocol, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // A WebSocket key means the client intends a WebSocket upgrade.
        if (headers.SecWebSocketKey.Count > 0)
        {
            return true;
        }

        // RFC 8441: extended CONNECT over HTTP/2 or HTTP/3.
        var extendedConnect = context.Features.Get<IHttpExtendedConnectFeature>();
        return extendedConnect is not null && extendedConnect.IsExtendedConnect &&
               string.Equals(extendedConnect.Protocol, WebSocketProtocol, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True when this completion is for a connection upgrade or a request explicitly
    /// marked <c>http.long_running=true</c> on its Activity.
    /// </summary>
    public static bool IsLongRunning(HttpContext context, int statusCode)
    {
        // 101 Switching Protocols is unconditionally a long-lived connection.
        if (statusCode == StatusCodes.Status101SwitchingProtocols)
        {
            return true;
        }

        if (IsConnectionUpgrade(context))
        {
            return true;
        }

        // The tag matches only the exact lowercase string "true". Any other value or type counts
        // as not long-running.
        var activity = context.Features.Get<IHttpActivityFeature>()?.Activity;
        var tag = activity?.GetTagItem("http.long_running") as string;
        return tag is not null && tag == "true";
    }
}
