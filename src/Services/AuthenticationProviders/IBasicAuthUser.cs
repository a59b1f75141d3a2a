/*
 * Read-only identity of a basic-auth user, without a password.
 */
namespace Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

public interface IBasicAuthUser
{
    Guid Id { get; }
    string Name { get; }
    string UserName { get; }
}
