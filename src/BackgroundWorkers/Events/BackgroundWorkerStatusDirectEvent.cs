/*
 * Immutable direct event reporting a background worker's status together with a client id and a
 * correlation id. Every value is set once in the constructor and exposed only through getter-only
 * properties.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;
using Weltetor.Wildcat.Shared.Events.DirectEvents;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Events;

public class BackgroundWorkerStatusDirectEvent : IDirectEvent
{
    public BackgroundWorkerStatusDirectEvent(string workerId, BackgroundWorkerStatus status, Guid clientId, Guid correlationId)
    {
        WorkerId = workerId;
        Status = status;
        ClientId = clientId;
        CorrelationId = correlationId;
    }

    public string WorkerId { get; }
    public BackgroundWorkerStatus Status { get; }
    public Guid ClientId { get; }

    public Guid CorrelationId { get; }
}
