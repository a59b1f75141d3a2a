using System;

namespace Weltetor.Wildcat.Shared.Models;

/// <summary>
/// Disabled holds when it happened, null while enabled.
/// </summary>
public interface IDisableable
{
	public DateTime? Disabled { get; }
	public bool IsDisabled { get; }
	
	/// <summary>
	/// Sets this entity to Disabled
	/// </summary>
	void Disable();

	/// <summary>
	/// Reverts the Disabled of this entity back to what it originally was before Disabled
	/// </summary>
	void Enable();
}
