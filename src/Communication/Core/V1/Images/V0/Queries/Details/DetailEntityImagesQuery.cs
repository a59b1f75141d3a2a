/*
 * Protobuf query that selects image details by media entity type.
 */
using MediatR;
using ProtoBuf;
namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details
{
    [ProtoContract]
    public class DetailEntityImagesQuery
    {
        public DetailEntityImagesQuery(MediaEntityTypes entityType)
        {
            EntityType = entityType;
        }
        /// <summary>
        /// Used by protobuf-net when it deserializes the query.
        /// </summary>
        private DetailEntityImagesQuery() {

        }


        [ProtoMember(1)]
        public MediaEntityTypes EntityType { get; private set; }
      
    }
}
