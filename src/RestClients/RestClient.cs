/*
 * Sends JSON requests through one RestSharp client, picking the test or live host from each
 * request's tenant type and turning failed responses into BadRequestException with a
 * status-specific code. The constructor fixes redirect handling, Newtonsoft serialization and a
 * correlation-id header; the Add methods change that shared client, so they affect every later
 * call. Execute builds the URL, adds a body for POST and PUT, times, logs and then maps the
 * response.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.RestClients.Models;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.RestClients;

public interface IRestClient
{
    Task<T> Execute<T>(Request request, string path, CancellationToken cancellationToken);

    void AddAuthenticator(IAuthenticator authenticator);

    void AddClientCertificate(X509Certificate2 certificate);

    void AddDefaultHeader(string name, string value);
}

public abstract class RestClient : IRestClient
{
    private readonly string _clientName;
    private readonly ILogger _logger;

    private readonly RestSharp.RestClient _restClient;
    private readonly IRestClientOptions _clientOptions;

    protected RestClient(string clientName, ILogger logger, IRestClientOptions clientOptions, string correlationId)
    {
        _clientName = clientName;
        _logger = logger;
        _clientOptions = clientOptions;

        _restClient = new RestSharp.RestClient
        {
            FollowRedirects = false
        };
        _restClient.UseNewtonsoftJson();
        _restClient.AddDefaultHeader("x-correlation-id", correlationId);
    }

    public async Task<T> Execute<T>(Request request, string path, CancellationToken cancellationToken)
    {
        var host = request.Type switch
        {
            TenantTypes.Test => _clientOptions.TestHost,
            TenantTypes.Live => _clientOptions.LiveHost,
            _ => throw new ArgumentOutOfRangeException()
        };

        // The host is joined to the path on each request, so concurrent calls for different tenant
        // types do not share a base URL.
        var baseUri = new Uri(host.EndsWith("/") ? host : host + "/");

        // A host ending in /v1 gains a trailing slash and a path /items loses its leading one,
        // giving .../v1/items; a kept leading slash would resolve from the host root and drop /v1,
        // and a missing trailing slash would make /items replace v1.
        var restRequest = new RestRequest(new Uri(baseUri, path.StartsWith("/") ? path.Substring(1) : path).AbsoluteUri, request.Method, DataFormat.Json);

        // The whole Request object is serialized as the body, without the Type and Method marked
        // JsonIgnore.
        if (request.Method == Method.POST || request.Method == Method.PUT)
            restRequest.AddJsonBody(request);

        var sw = System.Diagnostics.Stopwatch.StartNew();
        var result = await _restClient.ExecuteAsync<T>(restRequest, cancellationToken);

        sw.Stop();
        LogResponse(restRequest, result, sw);

        // A 404 yields default(T), which is null for reference types, instead of an exception, so
        // callers must treat that result as not found.
        if (result.IsSuccessful)
        {
            return result.Data;
        }
        else if (result.StatusCode == HttpStatusCode.NotFound)
        {
            return default;
        }

        // A transport error is passed on as the inner exception; otherwise the response content is
        // put into the message.
        if (result.ErrorException is not null)
            throw new BadRequestException(GetErrorCode(result),
                $"{_clientName} web request failed with code: {result.StatusCode} {result.StatusDescription}",
                result.ErrorException);

        throw new BadRequestException(GetErrorCode(result),
            $"{_clientName} web request failed with code: " +
            $"{result.StatusCode} {result.StatusDescription}. " +
            $"Content: {result.Content}");
    }

    public void AddAuthenticator(IAuthenticator authenticator)
        => _restClient.Authenticator = authenticator;

    public void AddClientCertificate(X509Certificate2 certificate)
        => _restClient.ClientCertificates = new X509Certificate2Collection {certificate};

    public void AddDefaultHeader(string name, string value)
        => _restClient.AddDefaultHeader(name, value);

    #region Private

    /// <summary>
    /// Any status other than the four listed, including 403 and redirects, maps to
    /// WebRequestFailed.
    /// </summary>
    private static Guid GetErrorCode(IRestResponse result) => result.StatusCode switch
    {
        HttpStatusCode.Unauthorized => RestClientErrorCodes.Unauthorized,
        HttpStatusCode.BadRequest => RestClientErrorCodes.BadRequest,
        HttpStatusCode.InternalServerError => RestClientErrorCodes.InternalServerError,
        HttpStatusCode.UnprocessableEntity => RestClientErrorCodes.UnprocessableEntity,
        _ => RestClientErrorCodes.WebRequestFailed,
    };

    private void LogResponse(IRestRequest request, IRestResponse result, System.Diagnostics.Stopwatch sw)
    {
        // Verbose returns early, so at Verbose level the shorter line without content is logged,
        // and the Debug line with the response body appears only when Debug is the lowest enabled
        // level.
        if (_logger.IsEnabled(Serilog.Events.LogEventLevel.Verbose))
        {
            _logger.Verbose("{ClientName}: {ElapsedTime} {Method} {Resource}: {StatusCode}",
                _clientName, sw.Elapsed, request.Method, request.Resource, result.StatusCode);
            return;
        }

        if (_logger.IsEnabled(Serilog.Events.LogEventLevel.Debug))
        {
            _logger.Debug("{ClientName}: {ElapsedTime} {Method} {Resource}: {StatusCode} {Content}",
                _clientName, sw.Elapsed, request.Method, request.Resource, result.StatusCode, result.Content);
        }
    }

    #endregion
}

/// <summary>
/// Fixed identifiers that GetErrorCode attaches to BadRequestException, one per mapped status plus
/// a fallback.
/// </summary>
public class RestClientErrorCodes
{
    public static Guid Unauthorized = Guid.Parse("8627eaf7-96dd-4473-ae1e-1fae75e8be36");

    public static Guid BadRequest = Guid.Parse("59dc3050-3b78-4a1c-a222-06968de98d3a");

    public static Guid InternalServerError = Guid.Parse("b2223a08-b067-47f4-a155-59a9dadd6752");

    public static Guid UnprocessableEntity = Guid.Parse("82a4984a-008d-4329-9db2-054280823ff4");

    public static Guid WebRequestFailed = Guid.Parse("9b0cd1b4-a34a-4f92-a021-2a23dbf0179d");
}
