using ProtoBuf;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

/// <summary>
/// Protobuf body of a frame: one property is set, named after its type (see TcpMessage.ProtoUnwrap).
/// ReceiveModels* go to the lock manager, SendModels* and Error come back.
/// </summary>
[ProtoContract]
public class MessageData
{
    [ProtoMember(1)] public ReceiveModelsAuth ReceiveModelsAuth { get; set; }
    [ProtoMember(2)] public ReceiveModelsLock ReceiveModelsLock { get; set; }
    [ProtoMember(3)] public ReceiveModelsUnlock ReceiveModelsUnlock { get; set; }
    [ProtoMember(4)] public ReceiveModelsGet ReceiveModelsGet { get; set; }
    [ProtoMember(5)] public SendModelsAuth SendModelsAuth { get; set; }
    [ProtoMember(6)] public SendModelsLock SendModelsLock { get; set; }
    [ProtoMember(7)] public SendModelsUnlock SendModelsUnlock { get; set; }
    [ProtoMember(8)] public SendModelsGet SendModelsGet { get; set; }
    [ProtoMember(9)] public Error Error { get; set; }
}

[ProtoContract]
public class ReceiveModelsAuth
{
    [ProtoMember(1)] public Guid ApplicationSessionId { get; set; }
    [ProtoMember(2)] public string UserName { get; set; }
    [ProtoMember(3)] public string Password { get; set; }
}

/// <summary>
/// Both values must be set for the client to keep the connection.
/// </summary>
[ProtoContract]
public class SendModelsAuth
{
    [ProtoMember(1)] public TimeSpan? PingTime { get; set; }
    [ProtoMember(2)] public TimeSpan? Timeout { get; set; }
}

[ProtoContract]
public class ReceiveModelsLock
{
    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public Guid? SessionId { get; set; }
    [ProtoMember(3)] public string Group { get; set; }
    [ProtoMember(4)] public string Name { get; set; }
    [ProtoMember(5)] public string Reason { get; set; }
    [ProtoMember(6)] public string Caller { get; set; }
}

/// <summary>
/// A null SessionId means the lock was refused.
/// </summary>
[ProtoContract]
public class SendModelsLock
{
    [ProtoMember(1)] public Guid? Id { get; set; }
    [ProtoMember(2)] public Guid? SessionId { get; set; }
    [ProtoMember(3)] public string Group { get; set; }
    [ProtoMember(4)] public string Name { get; set; }
    [ProtoMember(5)] public string Reason { get; set; }
    [ProtoMember(6)] public string Caller { get; set; }
}

[ProtoContract]
public class ReceiveModelsUnlock
{
    [ProtoMember(1)] public Guid LockId { get; set; }
    [ProtoMember(2)] public Guid? SessionId { get; set; }
    [ProtoMember(3)] public string Group { get; set; }
}

[ProtoContract]
public class SendModelsUnlock
{
    [ProtoMember(1)] public Guid? LockId { get; set; }
    [ProtoMember(2)] public bool Ok { get; set; }
}

[ProtoContract]
public class ReceiveModelsGet
{
    [ProtoMember(1)] public Guid LockId { get; set; }
    [ProtoMember(2)] public string Group { get; set; }
}

/// <summary>
/// The holder of the lock; a null SessionId means the lock is free.
/// </summary>
[ProtoContract]
public class SendModelsGet
{
    [ProtoMember(1)] public Guid? SessionId { get; set; }
    [ProtoMember(2)] public string Reason { get; set; }
    [ProtoMember(3)] public string Caller { get; set; }
}
