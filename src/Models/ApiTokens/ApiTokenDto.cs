/*
 * Describes an API token tied to a tenant, an optional outlet and user, and an integration, kept
 * as a Redis model and serialized with protobuf-net or JSON. Every property has a private setter,
 * so values come in only through the twelve-argument constructor, which both JSON libraries are
 * pointed at, or through a serializer. CopyOf rebuilds an instance from the same twelve values.
 * GetEqualityComponents picks the subset that counts for equality.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.ApiTokens;

[ProtoContract(IgnoreUnknownSubTypes = true)]
[DatabaseModelProperties(DatabaseType.Redis, CollectionName = "ApiToken", TimeToLiveSeconds = 86_400, // default 24h
    Version = "1.0")]
public class ApiTokenDto : Dtos.Dto<ApiTokenDto>, IEntityDto
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public ApiTokenDto(Guid id, Guid tenantId, Guid? outletId, DateTime created, DateTime modified,
        DateTime? disabled, string name, Guid accessToken, bool isDisabled, Guid integrationId,
        IntegrationTypes integrationType, Guid? tenantUserId)
    {
        Id = id;
        TenantId = tenantId;
        OutletId = outletId;
        Created = created;
        Modified = modified;
        Disabled = disabled;
        Name = name;
        AccessToken = accessToken;
        IsDisabled = isDisabled;
        IntegrationId = integrationId;
        IntegrationType = integrationType;
        TenantUserId = tenantUserId;
    }

    /// <summary>
    /// Parameterless constructor for serializers; until data is read, Name is null despite the
    /// null-forgiving initializer.
    /// </summary>
    protected ApiTokenDto()
    {
    }

    /// <summary>
    /// Protobuf field numbers 1 to 12 fix the wire layout, so changing or reusing a number breaks
    /// reading data already stored.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid? OutletId { get; private set; }

    [ProtoMember(4)]
    public DateTime Created { get; private set; }

    [ProtoMember(5)]
    public DateTime Modified { get; private set; }

    [ProtoMember(6)]
    public DateTime? Disabled { get; private set; }

    [ProtoMember(7)]
    public string Name { get; private set; } = null!;

    [ProtoMember(8)]
    public Guid AccessToken { get; private set; }

    /// <summary>
    /// Indicates if the API token is enabled or disabled.
    /// </summary>
    [ProtoMember(9)]
    public bool IsDisabled { get; private set; }

    /// <summary>
    /// Referred integration.
    /// </summary>
    [ProtoMember(10)]
    public Guid IntegrationId { get; private set; }

    [ProtoMember(11)]
    public IntegrationTypes IntegrationType { get; private set; }

    [ProtoMember(12)]
    public Guid? TenantUserId { get; private set; }

    public override ApiTokenDto CopyOf()
    {
        return new ApiTokenDto(Id, TenantId, OutletId, Created, Modified, Disabled, Name, AccessToken, IsDisabled,
            IntegrationId, IntegrationType, TenantUserId);
    }

    /// <summary>
    /// Created, Modified, Disabled and IsDisabled are not yielded, so two tokens that differ only
    /// in timestamps or disabled state give the same components.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Id;
        yield return TenantId;
        yield return OutletId;
        yield return Name;
        yield return AccessToken;
        yield return IntegrationId;
        yield return IntegrationType;
        yield return TenantUserId;
    }
}
