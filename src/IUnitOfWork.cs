/*
 * One unit of work identified by Id that collects three kinds of events: domain, direct and
 * integration. For each kind, it offers lookup by type, either singly or as a list.
 * SaveChangesAsync persists the work and returns an int.
 */
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using Weltetor.Wildcat.Shared.Events.DomainEvents;
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared;

public interface IUnitOfWork
{
    Guid Id { get; }
    
    IEnumerable<IDomainEvent> DomainEvents { get; }
    
    IEnumerable<IDirectEvent> DirectEvents { get; }

    IEnumerable<IIntegrationEvent> IntegrationEvents { get; }

    /// <summary>
    /// Each kind has a singular getter returning one T and a plural getter returning List&lt;T&gt;.
    /// </summary>
    T GetDomainEvent<T>() where T : IDomainEvent;
    
    List<T> GetDomainEvents<T>() where T : IDomainEvent;
    
    T GetDirectEvent<T>() where T : IDirectEvent;
    
    List<T> GetDirectEvents<T>() where T : IDirectEvent;

    T GetIntegrationEvent<T>() where T : IIntegrationEvent;

    List<T> GetIntegrationEvents<T>() where T : IIntegrationEvent;

    void AddDomainEvent(IDomainEvent eventItem);
    
    void AddDirectEvent(IDirectEvent eventItem);

    void AddIntegrationEvent(IIntegrationEvent eventItem);

    Task<int> SaveChangesAsync(CancellationToken cancellationToken);
}
