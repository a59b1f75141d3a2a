/*
 * Five response states; the default value zero is None.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

public enum ResponseStatus
{
    None,
    InProgress,
    Failed,
    Succeeded,
    Error
}
