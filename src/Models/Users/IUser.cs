/*
 * User contract that exposes the Guid of its identity user.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Users;

public interface IUser
{
	Guid IdentityUserId { get; }
}
