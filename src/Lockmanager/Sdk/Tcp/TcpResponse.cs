/*
 * Tracks the reply to one TcpRequest. It starts with status None and the request's command, and
 * UpdateStatus later stores the received TcpMessage, the status and the reply's command. A
 * response can also be built directly from a HeldLock as an already succeeded lock. The typed
 * getters return payloads only when the status is Succeeded and the command matches, and
 * GetCommandWasSuccessful combines that with checks for each command.
 */
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

public class TcpResponse
{
    internal TcpResponse(TcpRequest tcpRequest)
    {
        Id = tcpRequest.Id;
        Status = ResponseStatus.None;
        Command = tcpRequest.RequestType;
    }

    internal TcpResponse(HeldLock heldLock)
    {
        Id = heldLock.Id;
        Status = ResponseStatus.Succeeded;
        Command = TcpCommand.Lock;
        ParentHeldLock = heldLock;
    }

    public Guid Id { get; init; }
    public ResponseStatus Status { get; private set; }
    public Guid? SessionId { get { return GetSessionId(); } }
    public TcpCommand Command { get; private set; }
    private TcpMessage Data { get; set; }
    private HeldLock ParentHeldLock { get; set; }

    public bool GetCommandWasSuccessful()
    {
        // Example: an unlock reply counts as successful only if it is Succeeded, is not Error, and
        // its payload reports Ok true.
        if (this.Status != ResponseStatus.Succeeded || this.Command == TcpCommand.Error)
        {
            return false;
        }


        switch ( this.Command )
        {
            case TcpCommand.Unlock:
                var unlockData = this.GetUnlock();

                return unlockData is { Ok: true };

            case TcpCommand.Lock:
                return GetLock()?.SessionId != null;

            case TcpCommand.Auth:
                var data = this.GetAuth();
                return data?.Timeout != null && data.PingTime != null;

            case TcpCommand.Ping:
            case TcpCommand.Get:
                return true;

            default:
                return false;
        }
    }

    internal T GetData<T>() { return Data.GetData<T>(); }
    internal TcpResponse UpdateStatus(ResponseStatus responseStatus, TcpMessage tcpMessage = null)
    {
        // Command is replaced only when a message arrives, so an Error reply turns the command
        // into Error, while an update that carries only a status keeps the request's command.
        Data = tcpMessage;
        Status = responseStatus;
        if (tcpMessage != null)
            Command = tcpMessage.Command;
        return this;
    }

    internal Error GetError() { return Data is null || Data.Command != TcpCommand.Error ? null : Data.GetData<Error>(); }
    internal HeldLock GetLock()
    {
        // The held lock given at construction wins; otherwise each call builds a new HeldLock from
        // the lock payload, which requires Data to have been set by UpdateStatus.
        return Status == ResponseStatus.Succeeded && Command == TcpCommand.Lock
            ? ParentHeldLock ?? new HeldLock(Data.GetData<SendModelsLock>())
            : null;
    }


    internal SendModelsUnlock GetUnlock() { return Status == ResponseStatus.Succeeded && Command == TcpCommand.Unlock ? Data.GetData<SendModelsUnlock>() : null; }
    internal SendModelsAuth GetAuth() { return Status == ResponseStatus.Succeeded && Command == TcpCommand.Auth ? Data.GetData<SendModelsAuth>() : null; }
    private Guid? GetSessionId()
    {
        if (Status != ResponseStatus.Succeeded)
            return null;

        switch (Command)
        {
            case TcpCommand.Lock:
                return ParentHeldLock?.SessionId ?? Data.GetData<SendModelsLock>()?.SessionId;
            case TcpCommand.Get:
                return Data.GetData<SendModelsGet>()?.SessionId;
            default:
                return null;
        }
    }
}
