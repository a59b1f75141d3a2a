/*
 * Pairs an authentication type with an optional string value for one entry in a tenant user's
 * Authentications list. System.Text.Json builds it through the constructor, and every property is
 * read-only afterwards.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Authentication.Enums;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers;

public class TenantUserAuthentication : IDto
{
    [JsonConstructor]
    public TenantUserAuthentication(
        Guid id,
        AuthenticationTypes authenticationType,
        string? authentication)
    {
        Id = id;
        AuthenticationType = authenticationType;
        Authentication = authentication;
    }

    public Guid Id { get; }

    public AuthenticationTypes AuthenticationType { get; }

    public string? Authentication { get; }
}
