/*
 * Aggregate root that belongs to one outlet, exposed as read-only OutletId.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models;

public interface IOutletAggregateRoot : IAggregateRoot
{
	public Guid OutletId { get; }
}
