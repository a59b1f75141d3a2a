/*
 * Immutable record of an integration's id, active flag and type, marked so both Newtonsoft and
 * System.Text.Json deserialize through its constructor into the get-only properties.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using System;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

public class PermissionIntegration : IDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionIntegration(Guid id, bool isActive, IntegrationTypes type)
    {
        Id = id;
        IsActive = isActive;
        Type = type;
    }

    public Guid Id { get; }

    public bool IsActive { get; }

    public IntegrationTypes Type { get; }
}
