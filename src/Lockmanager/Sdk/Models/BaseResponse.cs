using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

/// <summary>
/// Shared result fields: a success code, and error details when the call failed.
/// </summary>
public class BaseResponse
{
    public LockSuccessCode LockSuccessCode { get; set; }
    public Error Error { get; set; }
}

public class CheckLockIsTakenResponse : BaseResponse
{
    public CheckLockIsTakenResponse()
    {
    }

    /// <summary>
    /// Failure constructor: sets the code and leaves session and error null.
    /// </summary>
    public CheckLockIsTakenResponse(LockSuccessCode requestFailure)
    {
        LockSuccessCode = requestFailure;
        Session = null;
        Error = null;
    }

    public Session Session { get; set; }
}

/// <summary>
/// Error details returned by the service; Code is a Guid. Exception names the server's exception
/// type; a reply that carries it makes the client throw.
/// </summary>
[ProtoContract]
public class Error
{
    [ProtoMember(1)] public string Type { get; set; }
    [ProtoMember(2)] public string Message { get; set; }

    [ProtoMember(3)] public Guid Code { get; set; }
    [ProtoMember(4)] public string Exception { get; set; }
}
