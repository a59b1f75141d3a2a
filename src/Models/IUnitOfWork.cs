/*
 * Collects domain, direct and integration events under one unit id, lets callers fetch them by
 * event type singly or as lists, and saves changes with an integer result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using Weltetor.Wildcat.Shared.Events.DomainEvents;
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;

namespace Weltetor.Wildcat.Shared.Models;

public interface IUnitOfWork 
{
	Guid Id { get; }
	
	IEnumerable<IDomainEvent> DomainEvents { get; }
	IEnumerable<IDirectEvent> DirectEvents { get; }
	IEnumerable<IIntegrationEvent> IntegrationEvents { get; }
	
	/// <summary>
	/// Each singular getter returns a nullable result, while each plural getter returns a List of
	/// the requested type.
	/// </summary>
	T? GetDomainEvent<T>()
	where T : IDomainEvent;

	List<T> GetDomainEvents<T>()
		where T : IDomainEvent;

	T? GetDirectEvent<T>()
	where T : IDirectEvent;
	
	List<T> GetDirectEvents<T>()
		where T : IDirectEvent;

	T? GetIntegrationEvent<T>()
	where T : IIntegrationEvent;
	
	List<T> GetIntegrationEvents<T>()
		where T : IIntegrationEvent;
	
	/// <summary>
	/// Events are added one at a time per kind, while the exposed event sequences are read-only
	/// IEnumerable.
	/// </summary>
	void AddDomainEvent(IDomainEvent eventItem);
	
	void AddDirectEvent(IDirectEvent eventItem);
	
	void AddIntegrationEvent(IIntegrationEvent eventItem);
	
	Task<int> SaveChangesAsync(CancellationToken cancellationToken);
}
