using System;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;

namespace Weltetor.Wildcat.Shared.Models;

/// <summary>
/// Soft delete: Deleted holds when it happened and IsDeleted is the flag read from it.
/// </summary>
public interface IDeletable
{
	public DateTime? Deleted { get; }
	public bool IsDeleted { get; }
	
	/// <summary>
	/// Sets this entity to deleted
	/// </summary>
	void Delete();

	/// <summary>
	/// Reverts the deletion of this entity back to what it originally was before deletion
	/// </summary>
	void UnDelete();
}
