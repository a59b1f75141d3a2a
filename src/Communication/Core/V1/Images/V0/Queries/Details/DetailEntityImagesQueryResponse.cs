/*
 * Protobuf reply listing product image records for a requested entity type.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details
{
    [ProtoContract]
    public class DetailEntityImagesQueryResponse
    {

        public DetailEntityImagesQueryResponse(List<ProductImageModel> productImages)
        {
            // The list is stored as given; unlike the account contracts, a null list is not
            // replaced here.
            ProductImages = productImages;
        }
     
        private DetailEntityImagesQueryResponse()
        {

        }
        [ProtoMember(1)]
        public List<ProductImageModel> ProductImages { get; set; }
    }
}
