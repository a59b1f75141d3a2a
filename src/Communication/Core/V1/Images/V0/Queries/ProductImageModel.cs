/*
 * Protobuf record tying one image id to a tenant and an entity, together with the entity's media
 * type.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries
{
    [ProtoContract]
    public class ProductImageModel
    {
        /// <summary>
        /// No id is checked, so Guid.Empty values are stored as given.
        /// </summary>
        public ProductImageModel(Guid tenantId, Guid entityId, Guid imageId, MediaEntityTypes entityType)
        {
            TenantId = tenantId;
            EntityId = entityId;
            ImageId = imageId;
            EntityType = entityType;
        }
        private ProductImageModel()
        {

        }
        /// <summary>
        /// The setters are private, so the record can only be read from outside; protobuf-net fills
        /// it when deserializing.
        /// </summary>
        [ProtoMember(1)]
        public Guid TenantId { get; private set; }

        [ProtoMember(2)]
        public Guid EntityId { get; private set; }

        [ProtoMember(3)]
        public Guid ImageId { get; private set; }

        [ProtoMember(4)]
        public MediaEntityTypes EntityType { get; private set; }
    
    }
}
