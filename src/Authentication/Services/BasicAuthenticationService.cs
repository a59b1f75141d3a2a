/*
 * Answers basic-auth lookups from a user collection supplied by the caller. The lookups match the
 * configuration-backed service, but the users are not checked or logged.
 */
using Weltetor.Wildcat.Shared.Authentication.Models;

namespace Weltetor.Wildcat.Shared.Authentication.Services;

public class BasicAuthenticationService : IBasicAuthenticationService
{
    private readonly IReadOnlyCollection<BasicAuthUser> _basicAuthUsers;

    public BasicAuthenticationService(IReadOnlyCollection<BasicAuthUser> basicAuthUsers)
    {
        _basicAuthUsers = basicAuthUsers;
    }

    public Task<BasicAuthUser?> GetUserAsync(string user, string password, CancellationToken cancellationToken)
    {
        // Exact, case-sensitive comparison; the first matching user wins, and null means no match.
        return Task.FromResult(_basicAuthUsers.FirstOrDefault(i => i.UserName == user && i.Password == password));
    }

    public Task<BasicAuthUser?> GetUserByNameAsync(string name, CancellationToken cancellationToken)
    {
        return Task.FromResult(_basicAuthUsers.FirstOrDefault(i => i.Name == name));
    }

    public async Task<BasicAuthUser?> GetDefaultUserAsync(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        // Null unless some user is named exactly 'DefaultUser'.
        return _basicAuthUsers.FirstOrDefault(i => i.Name == "DefaultUser");
    }
}
