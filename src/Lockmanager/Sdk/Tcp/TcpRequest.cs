/*
 * Describes one outgoing lock service command and turns it into a TcpMessage. Static factories
 * pick a private constructor for each command, and each constructor gives a fresh Id and a
 * correlation id that is either supplied or newly generated. GetTcpMessage maps the logical
 * command to its wire command and packs LockId, SessionId, Group and Data into the matching
 * MessageData payload. Data is typed object, so the constructor that stores it and the switch that
 * reads it must agree on its shape.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

public class TcpRequest
{
    /// <summary>
    /// The parameterless form yields a ping with fresh ids, an empty lock id and an empty group,
    /// and no session or data.
    /// </summary>
    public TcpRequest()
    {
        Id = Guid.NewGuid();
        XCorrelationId = Guid.NewGuid();
        LockId = Guid.Empty;
        RequestType = TcpCommand.Ping;
        Group = string.Empty;
    }

    /// <summary>
    /// A null xCorr gets a new Guid; a supplied one is kept unchanged, while Id is always new.
    /// </summary>
    private TcpRequest(Guid? xCorr, Guid lockId, TcpCommand requestType, string group)
    {
        Id = Guid.NewGuid();
        XCorrelationId = xCorr ?? Guid.NewGuid();
        LockId = lockId;
        RequestType = requestType;
        Group = group;
    }

    /// <summary>
    /// Name, reason and caller are stored as a tuple in that order; the Lock case of GetTcpMessage
    /// reads them back as Item1, Item2 and Item3.
    /// </summary>
    private TcpRequest(Guid? xCorr, Guid lockId, Guid sessionId, string name, TcpCommand requestType, string group, string reason, string caller)
        : this(xCorr, lockId, requestType, group)
    {
        Data = new Tuple<string, string, string>(name, reason, caller );
        SessionId = sessionId;
    }

    /// <summary>
    /// Unlock form: it sets SessionId, which the Unlock case of GetTcpMessage requires.
    /// </summary>
    private TcpRequest(Guid? xCorr, Guid lockId, Guid sessionId, TcpCommand requestType, string group)
    {
        Id = Guid.NewGuid();
        XCorrelationId = xCorr ?? Guid.NewGuid();
        LockId = lockId;
        SessionId = sessionId;
        RequestType = requestType;
        Group = group;
    }

    /// <summary>
    /// The auth form reuses Id as the correlation id and stores the auth model in Data for
    /// GetTcpMessage to send.
    /// </summary>
    private TcpRequest(ReceiveModelsAuth auth)
    {
        Id = Guid.NewGuid();
        XCorrelationId = Id;
        LockId = Guid.Empty;
        Data = auth;
        RequestType = TcpCommand.Auth;
        Group = string.Empty;
    }

    public Guid Id { get; init; }
    public Guid XCorrelationId { get; init; }
    public Guid LockId { get; init; }
    /// <summary>
    /// Only the lock and unlock constructors set this, so it is null for ping, get and auth
    /// requests.
    /// </summary>
    public Guid? SessionId { get; private set; }
    public TcpCommand RequestType { get; init; }
    public object Data { get; init; }
    public string Group { get; init; }

    public static TcpRequest CreateLockRequest(Guid? xCorr, Guid lockId, Guid sessionId, string name, string group, string reason, string caller)
    {
        return new TcpRequest(xCorr,
                              lockId,
                              sessionId,
                              name,
                              group: group,
                              requestType: TcpCommand.Lock,
                              reason: reason,
                              caller: caller );
    }

    /// <summary>
    /// Here the session id comes before the lock id, the reverse of CreateLockRequest; the call
    /// below passes them in the constructor's lock-first order.
    /// </summary>
    public static TcpRequest CreateUnlockRequest(Guid? xCorr, Guid sessionId, Guid lockId, string group)
    {
        return new TcpRequest(xCorr,
                              lockId,
                              sessionId,
                              TcpCommand.Unlock,
                              group);
    }

    public static TcpRequest CreateGetlockRequest(Guid? xCorr, Guid lockId, string group)
    {
        return new TcpRequest(xCorr, lockId, TcpCommand.Get, group);
    }

    public static TcpRequest CreateAuthRequest(ReceiveModelsAuth auth)
    {
        return new TcpRequest(auth);
    }

    public static TcpRequest CreatePingRequest() { return new TcpRequest(); }
    public TcpMessage GetTcpMessage()
    {
        switch (RequestType)
        {
            case TcpCommand.Lock:
                // Direct cast to the tuple written by the lock constructor; any other non-null
                // object type fails with InvalidCastException.
                var lockData = (Tuple<string, string, string>)Data;
                return new TcpMessage(TcpCommand.ProtoLock,
                                      Id,
                                      XCorrelationId,
                                      new MessageData
                                      {
                                          ReceiveModelsLock = new ReceiveModelsLock
                                                              {
                                                                  Group = Group,
                                                                  Id = LockId,
                                                                  Name = lockData.Item1,
                                                                  SessionId = SessionId,
                                                                  Reason = lockData.Item2,
                                                                  Caller = lockData.Item3
                                                              }
                                      });
            case TcpCommand.Unlock:
                // SessionId is null here only for a request built through the public constructor
                // with an Unlock RequestType; unlock requests built by the factory always set it.
                if (SessionId is null) { throw new ApplicationException(); }
                return new TcpMessage(TcpCommand.ProtoUnlock,
                                      Id,
                                      XCorrelationId,
                                      new MessageData
                                      {
                                          ReceiveModelsUnlock = new ReceiveModelsUnlock
                                                                {
                                                                    SessionId = SessionId,
                                                                    Group = Group,
                                                                    LockId = LockId
                                                                }
                                      });
            case TcpCommand.Get:
                return new TcpMessage(TcpCommand.ProtoGet,
                                      Id,
                                      XCorrelationId,
                                      new MessageData
                                      {
                                          ReceiveModelsGet = new ReceiveModelsGet
                                                             {
                                                                 Group = Group,
                                                                 LockId = LockId
                                                             }
                                      });
            case TcpCommand.Auth:
                // Auth and ping messages carry no correlation id; the auth model is read with as,
                // so a Data value of any other type sends a null auth model.
                return new TcpMessage(TcpCommand.ProtoAuth,
                                      Id,
                                      null,
                                      new MessageData { ReceiveModelsAuth = Data as ReceiveModelsAuth });
            case TcpCommand.Ping:
                return new TcpMessage(TcpCommand.ProtoPing, Id, null, null);
            // Any other command value, including the wire commands themselves, has no request
            // mapping and throws.
            default:
                throw new ApplicationException("Invalid request type LockManager.Sdk");
        }
    }
}
