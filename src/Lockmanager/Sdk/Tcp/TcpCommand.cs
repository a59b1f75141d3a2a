/*
 * Unknown is -1; plain commands run 0 to 5, and the Proto ones repeat them in the same order from
 * 1000 to 1005.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

public enum TcpCommand
{
    Unknown = -1,
    Ping,
    Auth,
    Lock,
    Unlock,
    Get,
    Error,
    ProtoPing = 1000,
    ProtoAuth,
    ProtoLock,
    ProtoUnlock,
    ProtoGet,
    ProtoError
}
