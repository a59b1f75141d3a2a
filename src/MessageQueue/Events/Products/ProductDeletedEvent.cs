/*
 * Wraps the deleted product in a message whose only sub-version is that product's version.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Products;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Products
{
    [ProtoContract]
    public class ProductDeletedEvent : BaseEvent
    {
        [JsonConstructor]
        public ProductDeletedEvent(Product product)
        {
            Product = product;
        }
        
        /// <summary>
        /// Private, so it is left for serializers, while other code must pass a product.
        /// </summary>
        private ProductDeletedEvent() { }

        [ProtoMember(1)]
        public Product Product { get; private set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Product is read lazily, only when the caller enumerates the sequence.
            yield return Product.GetDtoVersion();
        }
    }
}
