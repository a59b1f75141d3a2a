/*
 * Stores API tokens in the MongoDB collection named by its attribute. It reuses every token field
 * from ApiTokenDto and adds the archive metadata slot that IArchiveModel requires.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;

using Weltetor.Wildcat.Shared.Models.ApiTokens;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.ApiTokens;

[DatabaseModelProperties(
    database: DatabaseType.MongoDB,
    Version = "1.3",
    CollectionName = "ApiToken")]
public class ApiToken : ApiTokenDto, IArchiveModel
{
    /// <summary>
    /// Marked for both System.Text.Json and Newtonsoft.Json, so either serializer builds the object
    /// through this constructor.
    /// </summary>
    [System.Text.Json.Serialization.JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public ApiToken(Guid id, Guid tenantId, Guid? outletId, DateTime created, DateTime modified, DateTime? disabled, string name, Guid accessToken, bool isDisabled, Guid integrationId, IntegrationTypes integrationType, Guid? tenantUserId)
        : base(id, tenantId, outletId, created, modified, disabled, name, accessToken, isDisabled, integrationId, integrationType, tenantUserId)
    {
    }

    /// <summary>
    /// Copies each DTO field into the base constructor; ArchiveMetadata starts null here.
    /// </summary>
    public ApiToken(ApiTokenDto apiTokenDto)
        : base(apiTokenDto.Id, apiTokenDto.TenantId, apiTokenDto.OutletId, apiTokenDto.Created, apiTokenDto.Modified, apiTokenDto.Disabled, apiTokenDto.Name, apiTokenDto.AccessToken, apiTokenDto.IsDisabled, apiTokenDto.IntegrationId, apiTokenDto.IntegrationType, apiTokenDto.TenantUserId)
    {
    }

    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
