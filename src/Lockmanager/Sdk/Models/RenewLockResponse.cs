/*
 * Renewal reply. The code-only constructor gives a failure reply with null session and error, and
 * the parameterless one leaves every property at its default.
 */
using JetBrains.Annotations;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

public class RenewLockResponse : BaseResponse
{
    public RenewLockResponse()
    {
    }

    public RenewLockResponse(LockSuccessCode requestFailure)
    {
        LockSuccessCode = requestFailure;
        Session = null;
        Error = null;
    }

    [PublicAPI]
    public Session Session { get; set; }
}
