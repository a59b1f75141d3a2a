/*
 * Wraps a RestSharp client to run typed requests against a test or live host chosen per request by
 * tenant type. Execute builds the absolute URL, attaches the request as a JSON body for POST and
 * PUT, times and logs the call, then returns data, returns default for 404, or throws
 * BadRequestException with a status-specific error code. The authenticator, certificate and
 * default headers live on the one wrapped client, so they apply to every later call through this
 * instance. The correlation id header is fixed at construction.
 */
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Weltetor.Wildcat.Shared.Clients.Models;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using Serilog.Events;
using ILogger = Serilog.ILogger;


namespace Weltetor.Wildcat.Shared.Clients;

public abstract class RestClient : IRestClient
{
    private readonly string _clientName;
    private readonly ILogger _logger;
    private readonly RestSharp.RestClient _restClient;
    private readonly IRestClientOptions _clientOptions;

    protected RestClient(
        string clientName,
        ILogger logger,
        IRestClientOptions clientOptions,
        string correlationId)
    {
        _clientName = clientName;
        _logger = logger;
        _clientOptions = clientOptions;

        // Redirects are not followed, so a 3xx reply counts as unsuccessful and ends in a
        // BadRequestException with the WebRequestFailed code.
        _restClient = new RestSharp.RestClient
        {
            FollowRedirects = false
        };

        // Newtonsoft serialization honours the [JsonIgnore] on Request.Type and Request.Method, so
        // they stay out of bodies.
        _restClient.UseNewtonsoftJson();
        _restClient.AddDefaultHeader("x-correlation-id",correlationId);
    }

    public async Task<T> Execute<T>(Request request, string path, CancellationToken cancellationToken)
    {
        // Any tenant type other than Test or Live throws ArgumentOutOfRangeException before
        // anything is sent.
        var host = request.Type switch
        {
            TenantTypes.Test => _clientOptions.TestHost,
            TenantTypes.Live => _clientOptions.LiveHost,
            _ => throw new ArgumentOutOfRangeException()
        };

        // The host is joined to the path on each request, so concurrent calls for different tenant
        // types do not share a base URL.
        var baseUri = new Uri(host.EndsWith("/") ? host : host + "/");

        // The base's trailing slash and the path's stripped leading slash matter for Uri joining.
        // With host h/v1 and path "/orders", the result is h/v1/orders. A leading slash would
        // resolve from the host root and drop v1, and a base without a trailing slash would lose
        // its last segment.
        var restRequest = new RestRequest(
            new Uri(baseUri, path.StartsWith("/") ? path.Substring(1) : path), request.Method);
        // Only POST and PUT carry the whole Request object as a JSON body; other verbs send none.
        if (request.Method is Method.POST or Method.PUT)
        {
            restRequest.AddJsonBody(request);
        }

        var sw = Stopwatch.StartNew();
        var result = await _restClient.ExecuteAsync<T>(restRequest, cancellationToken);
        sw.Stop();

        // Logging happens before the outcome is checked, so failed calls are logged too.
        LogResponse(restRequest, result, sw);

        if (result.IsSuccessful)
        {
            return result.Data;
        }
        // A 404 is treated as absence: the caller gets default(T), which is null for reference
        // types, not an exception.
        if (result.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return default;
        }
        // An exception RestSharp captured becomes the inner exception. Otherwise the response body
        // is put into the message.
        if (result.ErrorException != null)
        {
            throw new BadRequestException(
                GetErrorCode(result),
                $"{_clientName} web request failed with code: {result.StatusCode} {result.StatusDescription}",
                result.ErrorException);
        }
        throw new BadRequestException(
            GetErrorCode(result),
            $"{_clientName} web request failed with code: {result.StatusCode} {result.StatusDescription}. Content: {result.Content}");
    }

    /// <summary>
    /// Replaces any earlier authenticator for all later calls.
    /// </summary>
    public void AddAuthenticator(IAuthenticator authenticator) => _restClient.Authenticator = authenticator;

    /// <summary>
    /// Replaces the collection with this single certificate, so a second call drops the first.
    /// </summary>
    public void AddClientCertificate(X509Certificate2 certificate) => _restClient.ClientCertificates =
        new X509Certificate2Collection { certificate };

    public void AddDefaultHeader(string name, string value) => _restClient.AddDefaultHeader(name, value);

    /// <summary>
    /// Four statuses map to fixed codes. Any other failure, such as 403, 503 or a 3xx, maps to
    /// WebRequestFailed.
    /// </summary>
    private static Guid GetErrorCode(IRestResponse result) => result.StatusCode switch
    {
        HttpStatusCode.Unauthorized => RestClientErrorCodes.Unauthorized,
        HttpStatusCode.BadRequest => RestClientErrorCodes.BadRequest,
        HttpStatusCode.InternalServerError => RestClientErrorCodes.InternalServerError,
        HttpStatusCode.UnprocessableEntity => RestClientErrorCodes.UnprocessableEntity,
        _ => RestClientErrorCodes.WebRequestFailed
    };

    private void LogResponse(RestRequest request, IRestResponse result, Stopwatch sw)
    {
        // In Serilog, enabling Verbose also enables Debug, so this branch wins whenever Verbose is
        // on. As a result, the body is logged only when the minimum level is exactly Debug.
        if (_logger.IsEnabled(LogEventLevel.Verbose))
        {
            _logger.Verbose(
				"{ClientName}: {ElapsedTime} {Method} {Resource}: {StatusCode}",
				_clientName, sw.Elapsed, request.Method, request.Resource, result.StatusCode);
        }
        else if (_logger.IsEnabled(LogEventLevel.Debug))
        {
            _logger.Debug(
                "{ClientName}: {ElapsedTime} {Method} {Resource}: {StatusCode} {Content}",
                _clientName, sw.Elapsed, request.Method, request.Resource, result.StatusCode, result.Content);
        }
    }
}

/// <summary>
/// Fixed identifiers used as the BadRequestException error code, one per status mapped above plus a
/// fallback.
/// </summary>
public class RestClientErrorCodes
{
    public static Guid Unauthorized = System.Guid.Parse("8627eaf7-96dd-4473-ae1e-1fae75e8be36");
    public static Guid BadRequest = System.Guid.Parse("59dc3050-3b78-4a1c-a222-06968de98d3a");
    public static Guid InternalServerError  = System.Guid.Parse("b2223a08-b067-47f4-a155-59a9dadd6752");
    public static Guid UnprocessableEntity  = System.Guid.Parse("82a4984a-008d-4329-9db2-054280823ff4");
    public static Guid WebRequestFailed  = System.Guid.Parse("9b0cd1b4-a34a-4f92-a021-2a23dbf0179d");
}
