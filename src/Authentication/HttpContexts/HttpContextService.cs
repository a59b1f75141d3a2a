/*
 * Turns the current ASP.NET Core request, read through IHttpContextAccessor, into the shared
 * HttpContext model and works out who is calling. GetHttpContextType classifies the request from
 * its Authorization or Access-Token header. That type decides whether DecodeTokenAsync,
 * GetApiTokenAsync or GetBasicAuthUserAsync fills the bearer, API token or basic-auth slot of the
 * model. The built model is kept in _httpContext and returned again while method, path, query
 * string and type still match. GetProviderUserIdAsync reuses DecodeTokenAsync to report a provider
 * user id, or null, together with the request type.
 */
using Weltetor.Wildcat.Shared.Authentication.Models;
using Weltetor.Wildcat.Shared.Authentication.Services;
using Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;
using Weltetor.Wildcat.Shared.Models.ApiTokens;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Microsoft.AspNetCore.Http;
using HttpContext = Weltetor.Wildcat.Shared.Models.HttpContexts.HttpContext;
using ConnectionInfo = Weltetor.Wildcat.Shared.Models.HttpContexts.ConnectionInfo;

namespace Weltetor.Wildcat.Shared.Authentication.HttpContexts;

public class HttpContextService : IHttpContextService, IUserIdProvider
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IAuthenticationProviderService _authenticationProviderService;
    private readonly IBasicAuthenticationService _basicAuthenticationService;
    private readonly IApiTokenArchiveRepository _apiTokenArchiveRepository;
    /// <summary>
    /// Last model built by GetHttpContextAsync, shared by all calls on this instance and replaced
    /// whenever the cache check there fails.
    /// </summary>
    private HttpContext? _httpContext;

    public HttpContextService(
        IHttpContextAccessor httpContextAccessor,
        IAuthenticationProviderService authenticationProviderService,
        IBasicAuthenticationService basicAuthenticationService,
        IApiTokenArchiveRepository apiTokenArchiveRepository
        )
    {
        _httpContextAccessor = httpContextAccessor;
        _authenticationProviderService = authenticationProviderService;
        _basicAuthenticationService = basicAuthenticationService;
        _apiTokenArchiveRepository = apiTokenArchiveRepository;
    }
    
    /// <summary>
    /// A basic-auth, header-less or unresolved request yields a null id but still reports its type,
    /// e.g. BasicAuth with a null id.
    /// </summary>
    public async Task<UserProviderResult> GetProviderUserIdAsync(CancellationToken cancellationToken)
    {
        var decodedToken = await DecodeTokenAsync(cancellationToken);
        
        //Fallback if user cannot be identified
        if (decodedToken == null)
        {
            return new UserProviderResult(null, GetHttpContextType());
        }
        
        return new UserProviderResult(decodedToken.ProviderUserId, GetHttpContextType());
    }

    public async Task<HttpContext> GetHttpContextAsync(CancellationToken cancellationToken)
    {
        // The type is computed before the cache check because it is one of the compared values.
        var currentHttpContextType = GetHttpContextType();

        if (_httpContext is not null)
        {
            // Only method, path, query string and type are compared; headers, items and connection
            // are not, so repeated calls for the same route with the same kind of credential get
            // the same instance.
            if (_httpContext.Method == _httpContextAccessor.HttpContext?.Request.Method && _httpContext.Path == _httpContextAccessor.HttpContext?.Request.Path && _httpContext.QueryString == _httpContextAccessor.HttpContext?.Request.QueryString && _httpContext.Type == currentHttpContextType)
            {
                return _httpContext;
            }
        }

        // Read once before the switch so every branch passes the same lowercased copy.
        IReadOnlyDictionary<string, string>? headers = GetHeaders();

        // At most one of the three credential arguments is filled, matching the type; the None
        // case passes all three as null.
        switch (currentHttpContextType)
        {
            case HttpContextTypes.BearerToken:
            {
                // May be null, for example when the configured provider is None.
                var decodedBearer = await DecodeTokenAsync(cancellationToken);
                _httpContext = new HttpContext(GetHttpContextRequestMethod(), GetHttpContextRequestPath(), GetHttpContextRequestQueryString(), GetHttpContextRequestIsHttps(), currentHttpContextType, headers, decodedBearer, null, null, GetItems());
                break;
            }
            case HttpContextTypes.ApiToken:
            {
                // Null when the Access-Token header is not a GUID or no stored token matches it.
                var decodedApiToken = await GetApiTokenAsync(cancellationToken);
                _httpContext = new HttpContext(GetHttpContextRequestMethod(), GetHttpContextRequestPath(), GetHttpContextRequestQueryString(), GetHttpContextRequestIsHttps(), currentHttpContextType, headers, null, decodedApiToken, null, GetItems());
                break;
            }
            case HttpContextTypes.BasicAuth:
            {
                // Null when the header cannot be parsed, its parameter is not Base64 or has no
                // colon, or no configured user matches.
                var decodedBasicAuthUser = await GetBasicAuthUserAsync(cancellationToken);
                _httpContext = new HttpContext(GetHttpContextRequestMethod(), GetHttpContextRequestPath(), GetHttpContextRequestQueryString(), GetHttpContextRequestIsHttps(), currentHttpContextType, headers, null, null, decodedBasicAuthUser, GetItems());
                break;
            }
            default:
            {
                _httpContext = new HttpContext(GetHttpContextRequestMethod(), GetHttpContextRequestPath(), GetHttpContextRequestQueryString(), GetHttpContextRequestIsHttps(), currentHttpContextType, headers, null, null, null, GetItems());
                break;
            }
        }

        // Connection details are attached after construction and only when the accessor has a
        // current connection; without one the model has none.
        if (_httpContextAccessor.HttpContext?.Connection is not null)
        {
            // IP addresses become strings, or null when unknown; ports are copied as numbers.
            _httpContext.SetConnection(new ConnectionInfo(_httpContextAccessor.HttpContext.Connection.Id, _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString(), _httpContextAccessor.HttpContext.Connection.RemotePort, _httpContextAccessor.HttpContext.Connection.LocalIpAddress?.ToString(), _httpContextAccessor.HttpContext.Connection.LocalPort));
        }

        return _httpContext;
    }

    /// <summary>
    /// Authorization wins over Access-Token only when it starts with bearer or basic, so 'Digest x'
    /// plus an Access-Token header gives ApiToken. The prefix test ignores case and needs no space,
    /// so 'BearerX' also counts as BearerToken.
    /// </summary>
    private HttpContextTypes GetHttpContextType()
    {
        if (_httpContextAccessor.HttpContext == null)
        {
            return HttpContextTypes.None;
        }

        // An absent header converts to null here, which skips straight to the Access-Token check.
        string? authorizationHeader = _httpContextAccessor.HttpContext.Request.Headers["Authorization"];

        if (authorizationHeader is not null)
        {
            if (authorizationHeader.StartsWith("bearer", StringComparison.OrdinalIgnoreCase))
            {
                return HttpContextTypes.BearerToken;
            }

            if (authorizationHeader.StartsWith("basic", StringComparison.OrdinalIgnoreCase))
            {
                return HttpContextTypes.BasicAuth;
            }
        }

        // Presence alone decides; GetApiTokenAsync checks the value later.
        if (_httpContextAccessor.HttpContext.Request.Headers.ContainsKey("Access-Token"))
        {
            return HttpContextTypes.ApiToken;
        }

        return HttpContextTypes.None;
    }

    /// <summary>
    /// Without a current request the method is an empty string; the path, query string and HTTPS
    /// helpers below fall back the same way to empty defaults and false.
    /// </summary>
    private string GetHttpContextRequestMethod()
    {
        if (_httpContextAccessor.HttpContext == null || _httpContextAccessor.HttpContext.Request == null)
        {
            return string.Empty;
        }

        return _httpContextAccessor.HttpContext.Request.Method;
    }

    private Microsoft.AspNetCore.Http.PathString GetHttpContextRequestPath()
    {
        if (_httpContextAccessor.HttpContext == null || _httpContextAccessor.HttpContext.Request == null)
        {
            return new Microsoft.AspNetCore.Http.PathString();
        }

        return _httpContextAccessor.HttpContext.Request.Path;
    }

    private Microsoft.AspNetCore.Http.QueryString GetHttpContextRequestQueryString()
    {
        if (_httpContextAccessor.HttpContext == null || _httpContextAccessor.HttpContext.Request == null)
        {
            return new Microsoft.AspNetCore.Http.QueryString();
        }

        return _httpContextAccessor.HttpContext.Request.QueryString;
    }

    private bool GetHttpContextRequestIsHttps()
    {
        if (_httpContextAccessor.HttpContext == null || _httpContextAccessor.HttpContext.Request == null)
        {
            return false;
        }

        return _httpContextAccessor.HttpContext.Request.IsHttps;
    }

    /// <summary>
    /// Returns an empty dictionary, not null, when there is no request.
    /// </summary>
    private IReadOnlyDictionary<string, string>? GetHeaders()
    {
        if (_httpContextAccessor.HttpContext == null)
        {
            return new Dictionary<string, string>();
        }

        Dictionary<string, string> headers = new();
        foreach (var header in _httpContextAccessor.HttpContext.Request.Headers)
        {
            // Names are lowercased so readers of the model can look headers up in one case; a
            // header with several values becomes one comma-joined string.
            headers.Add(header.Key.ToLower(), header.Value!);
        }

        return headers;
    }

    /// <summary>
    /// Copies the request's Items into a new dictionary so entries added or removed later do not
    /// change the model; the values are the same objects. Null when there is no request.
    /// </summary>
    private Dictionary<object, object?>? GetItems()
    {
        if (_httpContextAccessor?.HttpContext?.Items is null)
        {
            return null;
        }

        var itemsCopy = new Dictionary<object, object?>(_httpContextAccessor.HttpContext.Items.Count);

        foreach (var item in _httpContextAccessor.HttpContext.Items)
        {
            itemsCopy.Add(item.Key, item.Value);
        }

        return itemsCopy;
    }

    /// <summary>
    /// Only bearer and API-token requests can yield a token; BasicAuth and None return null.
    /// </summary>
    private async Task<IDecodedToken?> DecodeTokenAsync(CancellationToken cancellationToken)
    {
        var currentAuthenticationType = GetHttpContextType();

        switch (currentAuthenticationType)
        {
            case HttpContextTypes.BearerToken:
            {
                // Skipped when no provider is configured, because the None provider in
                // DefaultAuthenticationProviderService throws from DecodeTokenAsync.
                if (_authenticationProviderService.Provider == Enums.AuthenticationProviders.None)
                {
                    return null;
                }

                string? idToken = _httpContextAccessor.HttpContext!.Request.Headers["Authorization"];

                if (string.IsNullOrEmpty(idToken))
                {
                    return null;
                }

                // Removes every case-insensitive 'bearer ', so 'Bearer abc' reaches the provider
                // as 'abc'.
                idToken = idToken.Replace("bearer ", string.Empty, StringComparison.OrdinalIgnoreCase);
                return await _authenticationProviderService.DecodeTokenAsync(idToken, cancellationToken);
            }
            case HttpContextTypes.ApiToken:
            {
                string? apiToken = _httpContextAccessor.HttpContext!.Request.Headers["Access-Token"];

                if (string.IsNullOrEmpty(apiToken))
                {
                    return null;
                }

                // The stored token only confirms that the header is known; the result carries the
                // raw header value as its user id, with provider ApiToken, zero expiry and no
                // claims.
                var storedApiToken = await GetApiTokenAsync(cancellationToken);

                if (storedApiToken is null)
                {
                    return null;
                }
                return new DecodedToken(apiToken, Enums.AuthenticationProviders.ApiToken, TimeSpan.Zero, null, null);
            }

        }

        return null;
    }

    /// <summary>
    /// Returns null without calling the repository when the header is not a GUID, e.g. 'abc'.
    /// </summary>
    private async Task<ApiTokenDto?> GetApiTokenAsync(CancellationToken cancellationToken)
    {
        var accessTokenString = _httpContextAccessor.HttpContext!.Request.Headers["Access-Token"];

        if (Guid.TryParse(accessTokenString, out Guid accessToken))
        {
            return await _apiTokenArchiveRepository.GetByAccessTokenAsync(accessToken, cancellationToken);
        }
        
        return null;
    }


    private async Task<IBasicAuthUser?> GetBasicAuthUserAsync(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        // Parameter is the credential text after the scheme, e.g. whatever follows 'Basic '.
        if (!System.Net.Http.Headers.AuthenticationHeaderValue.TryParse(_httpContextAccessor.HttpContext!.Request.Headers["Authorization"], out var authenticationHeaderValue))
        {
            return null;
        }

        KeyValuePair<string, string>? usernameAndPassword;

        // Guarded as in BasicAuthenticationHandler: a parameter that is not Base64 is no user.
        try
        {
            usernameAndPassword = BasicAuthUser.GetUsernameAndPassword(authenticationHeaderValue.Parameter);
        }
        catch (FormatException)
        {
            return null;
        }

        if (usernameAndPassword is null)
        {
            return null;
        }

        // Null when no configured user has exactly this user name and password.
        return await _basicAuthenticationService.GetUserAsync(usernameAndPassword.Value.Key, usernameAndPassword.Value.Value, cancellationToken);
    }
}
