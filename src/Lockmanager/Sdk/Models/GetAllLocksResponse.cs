/*
 * Response model that carries a read-only collection of lock sessions.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

public class GetAllLocksResponse
{
    public IReadOnlyCollection<Session> Sessions { get; set; }
}
