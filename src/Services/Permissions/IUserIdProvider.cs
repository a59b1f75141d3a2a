/*
 * Resolves the provider user id asynchronously, wrapped in a UserProviderResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

public interface IUserIdProvider
{
    public Task<UserProviderResult> GetProviderUserIdAsync(CancellationToken cancellationToken);
}
