/*
 * Holds a request's method, path, query, HTTPS flag, headers and whichever authenticated identity
 * was resolved, as a plain model separate from the ASP.NET Core context. The constructor sets
 * every property except Connection, which stays null until SetConnection is called.
 */
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Authentication.Models;
using Weltetor.Wildcat.Shared.Models.ApiTokens;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.Models.HttpContexts;

public class HttpContext
{
    public HttpContext(string method, PathString path, QueryString queryString, bool isHttps,
        HttpContextTypes type, IReadOnlyDictionary<string, string> headers,
        IDecodedToken? decodedToken, ApiTokenDto? apiToken, IBasicAuthUser? basicAuthUser,
        Dictionary<object, object>? items)
    {
        Method = method;
        Path = path;
        QueryString = queryString;
        IsHttps = isHttps;
        Type = type;
        Headers = headers;
        DecodedToken = decodedToken;
        ApiToken = apiToken;
        BasicAuthUser = basicAuthUser;
        // A null items argument becomes an empty dictionary, so Items is never null; a non-null
        // one is stored by reference, not copied.
        Items = items ?? new Dictionary<object, object>(0);
    }

    public string Method { get; private set; }
    public PathString Path { get; private set; }
    public QueryString QueryString { get; private set; }
    public bool IsHttps { get; private set; }
    public HttpContextTypes Type { get; private set; }
    public IReadOnlyDictionary<string, string> Headers { get; private set; }
    public IDecodedToken? DecodedToken { get; private set; }
    public ApiTokenDto? ApiToken { get; private set; }
    public IBasicAuthUser? BasicAuthUser { get; private set; }

    public Dictionary<object, object> Items { get; private set; }

    public ConnectionInfo? Connection { get; private set; }

    /// <summary>
    /// Replaces any earlier connection, and nothing stops it being called more than once.
    /// </summary>
    public void SetConnection(ConnectionInfo connection)
    {
        Connection = connection;
    }
}
