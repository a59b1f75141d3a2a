/*
 * Unknown is -1, so a default zero value means Successful, not Unknown.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TryResultTypes
{
    Unknown = -1,
    Successful,
    BadRequest,
    InternalException,
    IntegrationException,
    Timeout,
    Forbidden,
    NotFound,
    Canceled,
    Pending
}
