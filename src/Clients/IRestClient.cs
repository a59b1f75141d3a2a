/*
 * Contract for a typed HTTP client: Execute sends a Request to a path and deserializes the reply
 * into T. The other members set authentication, a client certificate and default headers.
 */
using System.Security.Cryptography.X509Certificates;
using Weltetor.Wildcat.Shared.Clients.Models;
using RestSharp;
using RestSharp.Authenticators;

namespace Weltetor.Wildcat.Shared.Clients;
public interface IRestClient
{
    Task<T> Execute<T>(Request request, string path, CancellationToken cancellationToken);
    void AddAuthenticator(IAuthenticator authenticator);
    void AddClientCertificate(X509Certificate2 certificate);
    void AddDefaultHeader(string name, string value);
}
