/*
 * Read-only user identity made of a Guid Id and two strings, Name and UserName.
 */
using System;

namespace Weltetor.Wildcat.Shared.Authentication.Models;

public interface IBasicAuthUser
{
    Guid Id { get; }
    string Name { get; }
    string UserName { get; }
}
