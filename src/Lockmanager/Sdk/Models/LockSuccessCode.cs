/*
 * The three negative values are the Request-prefixed codes; zero, the default, is Successful.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

public enum LockSuccessCode
{
    RequestFailure = -3,
    RequestUnauthorized = -2,
    RequestTimedout = -1,
    Successful = 0,
    Unsuccessful = 1,
    Timeout = 2,
    Error = 3
}
