/*
 * Base entity contract with an id, created and modified timestamps, three separate event lists,
 * and AddEntityEvents, which takes the change type.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using Weltetor.Wildcat.Shared.Events.DomainEvents;
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;

namespace Weltetor.Wildcat.Shared.Models;

public interface IEntity
{
	public Guid Id { get; set; }
	public DateTime Created { get; set; }
	public DateTime Modified { get; set; }
	/// <summary>
	/// The event lists have no setters, so callers work with the list instances the entity exposes.
	/// </summary>
	IList<IDomainEvent> DomainEvents { get; }
	IList<IDirectEvent> DirectEvents { get; }
	IList<IIntegrationEvent> IntegrationEvents { get; }

	void AddEntityEvents(ChangeType changeType);
}
