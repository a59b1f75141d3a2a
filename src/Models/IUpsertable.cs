/*
 * Updateable entity that also exposes an optional original timestamp.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models;

public interface IUpsertable : IUpdateable
{
	public DateTime? OriginalTime { get; }
}
