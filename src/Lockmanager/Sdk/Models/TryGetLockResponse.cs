/*
 * Acquisition reply. The code-only constructor gives a failure reply with null session and error,
 * and the parameterless one leaves all defaults.
 */
using JetBrains.Annotations;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

public class TryGetLockResponse : BaseResponse
{
    public TryGetLockResponse()
    {
    }

    public TryGetLockResponse(LockSuccessCode requestFailure)
    {
        LockSuccessCode = requestFailure;
        Session = null;
        Error = null;
    }

    [PublicAPI]
    public Session Session { get; set; }
}
