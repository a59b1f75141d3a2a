/*
 * Links a media item to the entity it belongs to, by entity type and id, along with its tenant and
 * role, for the message queue. Json.NET builds it through the attributed constructor and
 * protobuf-net through the private parameterless one. The private setters leave the values fixed
 * for other code once the object is built.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.MediaItems;

[ProtoContract]
public class MediaItem : IMessageQueueDto
{
    [JsonConstructor]
    public MediaItem(Guid id, Guid tenantId, MediaEntityTypes entityType, Guid entityId, MediaRole mediaRole)
    {
        Id = id;
        TenantId = tenantId;
        EntityType = entityType;
        EntityId = entityId;
        MediaRole = mediaRole;
    }

    private MediaItem()
    {
        // Needed for protobuf serialization
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }
    
    [ProtoMember(2)]
    public Guid TenantId { get; private set; }
    
    [ProtoMember(3)]
    public MediaEntityTypes EntityType { get; private set; }
    
    [ProtoMember(4)]
    public Guid EntityId { get; private set; }

    [ProtoMember(5)] public MediaRole MediaRole { get; private set; }

    public Version GetDtoVersion() => new(1, 0);
}
