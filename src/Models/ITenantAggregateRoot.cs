/*
 * Aggregate root that belongs to one tenant, exposed as read-only TenantId.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models;

public interface ITenantAggregateRoot : IAggregateRoot
{
	public Guid TenantId { get; }
}
