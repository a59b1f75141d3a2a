/*
 * Serves basic-auth lookups from the users listed in AuthenticationOptions. The constructor
 * rejects a missing options chain, sorts the configured users by BasicAuthUser.IsValidUser, logs
 * both groups and keeps only the valid ones. The lookup methods then search that fixed list.
 */
using Weltetor.Wildcat.Shared.Authentication.Models;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Authentication.Services;

public class AppSettingsBasicAuthenticationService : IBasicAuthenticationService
{
    private readonly IReadOnlyCollection<BasicAuthUser> _basicAuthUsers;

    public AppSettingsBasicAuthenticationService(ILogger logger, IOptions<AuthenticationOptions> options)
    {
        if (options == null)
        { 
            throw new ArgumentNullException(nameof(options));
        }

        if (options.Value == null)
        {
            throw new ArgumentNullException(nameof(options.Value));
        }

        if (options.Value.BasicCredentials == null)
        {
            throw new ArgumentNullException(nameof(options.Value.BasicCredentials));
        }

        if (options.Value.BasicCredentials.Users == null)
        {
            throw new ArgumentNullException(nameof(options.Value.BasicCredentials.Users));
        }

        // Invalid users are logged but dropped, so they can never sign in through this service.
        var validUsers = options.Value.BasicCredentials.Users.Where(user => BasicAuthUser.IsValidUser(user));
        var invalidUsers = options.Value.BasicCredentials.Users.Where(user => !BasicAuthUser.IsValidUser(user));

        if (validUsers.Any())
        {
            // ToString prints only name and id, so no password reaches the log.
            logger.Information("Valid basic auth users: {BasicAuthUsers}", string.Join(", ", validUsers.Select(user => user.ToString())));
        }
        else
        {
            logger.Information("No valid users configured.");
        }

        if (invalidUsers.Any())
        {
            logger.Warning("Invalid basic auth users: {BasicAuthUsers}", string.Join(", ", invalidUsers.Select(user => user.ToString())));
        }
        
        // ToList runs the filter once, so later lookups do not run IsValidUser again.
        _basicAuthUsers = validUsers.ToList();
    }

    public Task<BasicAuthUser?> GetUserAsync(string user, string password, CancellationToken cancellationToken)
    {
        // Exact, case-sensitive match on both fields; with duplicates the first configured user
        // wins.
        return Task.FromResult(_basicAuthUsers.FirstOrDefault(i => i.UserName == user && i.Password == password));
    }

    public Task<BasicAuthUser?> GetUserByNameAsync(string name, CancellationToken cancellationToken)
    {
        return Task.FromResult(_basicAuthUsers.FirstOrDefault(i => i.Name == name));
    }

    public async Task<BasicAuthUser?> GetDefaultUserAsync(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        // The default user is the one whose Name is exactly 'DefaultUser', or null if none is
        // configured.
        return _basicAuthUsers.FirstOrDefault(i => i.Name == "DefaultUser");
    }
}
