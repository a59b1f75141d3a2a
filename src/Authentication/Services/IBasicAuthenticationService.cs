/*
 * Resolves a BasicAuthUser in three ways: by user name and password, by name alone, or a default
 * user that needs no input. Every lookup is async and cancellable.
 */
using Weltetor.Wildcat.Shared.Authentication.Enums;
using Weltetor.Wildcat.Shared.Authentication.Models;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Authentication.Services;

public interface IBasicAuthenticationService
{
    Task<BasicAuthUser> GetUserAsync(string user, string password, CancellationToken cancellationToken);
    Task<BasicAuthUser> GetUserByNameAsync(string name, CancellationToken cancellationToken);
    Task<BasicAuthUser> GetDefaultUserAsync(CancellationToken cancellationToken);
}
