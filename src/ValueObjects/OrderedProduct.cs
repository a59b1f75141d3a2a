/*
 * Records the product and variant data captured on an order line as an immutable value. The
 * constructor checks the three ids and the three names and stores every other argument as given,
 * optional parts included. Display names come from the localized maps for a language and fall back
 * to the obsolete plain names when no localized value is found. Equality compares nearly all
 * stored fields, and CopyOf rebuilds through the same constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class OrderedProduct : ValueObject<OrderedProduct>
    {
        [JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public OrderedProduct(Guid productId,
                              string productName,
                              ProductTypes productType,
                              Guid variantId,
                              string variantName,
                              VariantTypes variantType,
                              bool hasVariants,
                              Guid productGroupId,
                              string productGroupName,
                              decimal? glassesPerBottle,
                              bool useBasePrice,
                              string productNumber,
                              string variantNumber,
                              SortPosition position = null,
                              StorageInformation storageInfo = null,
                              Quantity subProductQuantity = null,
                              Guid? subProductId = null,
                              LocalizedString localizedProductNames = null,
                              LocalizedString localizedVariantNames = null)
        {
            // Guid.Empty is rejected for each id with an ArgumentException whose message is only
            // the parameter name. The ids are checked before the names, so a bad id is reported
            // first.
            ProductId = productId != Guid.Empty ? productId : throw new ArgumentException(nameof(productId));
            VariantId = variantId != Guid.Empty ? variantId : throw new ArgumentException(nameof(variantId));
            ProductGroupId = productGroupId != Guid.Empty ? productGroupId : throw new ArgumentException(nameof(productGroupId));

            // Only these three names are validated; ProductNumber, VariantNumber and every
            // optional argument may be null or empty.
            if (productName.IsNullEmptyOrWhiteSpace())
            {
                throw new ArgumentException("An order could not have null, empty or white space product name!");
            }
            if (variantName.IsNullEmptyOrWhiteSpace())
            {
                throw new ArgumentException("An order could not have null, empty or white space product variant name!");
            }
            if (productGroupName.IsNullEmptyOrWhiteSpace())
            {
                throw new ArgumentException("An order could not have null, empty or white space product group name!");
            }

            ProductName = productName;
            ProductType = productType;

            VariantName = variantName;
            VariantType = variantType;

            HasVariants = hasVariants;

            ProductGroupName = productGroupName;

            // Null means no glasses-per-bottle value is set; any number, zero or negative
            // included, is kept unchanged.
            GlassesPerBottle = glassesPerBottle;

            UseBasePrice = useBasePrice;

            ProductNumber = productNumber;
            VariantNumber = variantNumber;
            // The optional value objects are stored by reference here; only CopyOf makes separate
            // copies of them.
            Position = position;
            StorageInfo = storageInfo;
            SubProductQuantity = subProductQuantity;
            SubProductId = subProductId;
            LocalizedProductNames = localizedProductNames;
            LocalizedVariantNames = localizedVariantNames;
        }

        // For protobuf-net
        private OrderedProduct() { }

        /// <summary>
        /// The ProtoMember numbers fix the protobuf field layout, so changing an existing number
        /// breaks reading data already serialized with it.
        /// </summary>
        [ProtoMember(1)]
        public Guid ProductId { get; private set; }

        /// <summary>
        /// Still serialized, still read by CopyOf and equality, and still the fallback when no
        /// localized product name is found, so it must keep being filled.
        /// </summary>
        [ProtoMember(2)]
        [Obsolete("Use LocalizedProductNames or GetProductName method instead.")]
        public string ProductName { get; private set; }

        [ProtoMember(3)]
        public ProductTypes ProductType { get; private set; }

        [ProtoMember(4)]
        public Guid VariantId { get; private set; }

        [ProtoMember(5)]
        [Obsolete("Use LocalizedVariantNames or GetProductVariantName method instead.")]
        public string VariantName { get; private set; }

        [ProtoMember(6)]
        public VariantTypes VariantType { get; private set; }

        /// <summary>
        /// Used to indicate if a "product" of <see cref="ProductType"> is placed inside a <see cref="PriceGroups"> with atleast ONE variant that has <see cref="VariantTypes"> Standard,
        /// OR the <see cref="ProductType"> is really a variant && is placed inside a <see cref="PriceGroup"> with atleast ONE variant that has <see cref="VariantTypes"> Standard.
        /// 
        /// [<see cref="ProductType"> = Product]
        /// 
        /// [- <see cref="PriceGroups"> [- Donate] & [T-Card]] => HasVariants[False]
        /// [- <see cref="PriceGroups"> [Standard & A] & [T-Card]] => HasVariants[True] This means that ProductVariant A is in pricegroup with another product variant (Standard).
        /// 
        /// [<see cref="ProductType"> = Variant]
        /// 
        /// [- <see cref="PriceGroups"> [- A] && PriceGroup1 [- B]] => HasVariants[False] This means that ProductVariant A is not in pricegroup with another productvariants.
        /// [- <see cref="PriceGroups"> [Standard & A] && PriceGroup1[- A]] => HasVariants[True] This means that ProductVariant A is in one of product pricegroups with another product variant (Standard).
        /// </summary>
        [ProtoMember(7)]
        public bool HasVariants { get; private set; }

        [ProtoMember(8)]
        public Guid ProductGroupId { get; private set; }

        [ProtoMember(9)]
        public string ProductGroupName { get; private set; }

        [ProtoMember(10)]
        public decimal? GlassesPerBottle { get; private set; }


        [ProtoMember(11)]
        public bool UseBasePrice { get; private set; }


        /// <summary>
        /// Derived from ProductType through an extension method on each read, and kept out of JSON
        /// and protobuf, so it is never stored.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsSystemProduct => ProductType.IsSystemProductType();

        [ProtoMember(13)]
        public string ProductNumber { get; private set; }

        [ProtoMember(14)]
        public string VariantNumber { get; private set; }

        [ProtoMember(15)]
        public SortPosition Position { get; private set; }

        [ProtoMember(16)]
        public StorageInformation StorageInfo { get; private set; }

        [ProtoMember(17)]
        public Quantity SubProductQuantity { get; private set; }

        [ProtoMember(18)]
        public Guid? SubProductId { get; private set; }

        [ProtoMember(19)]
        public LocalizedString LocalizedProductNames { get; private set; }

        [ProtoMember(20)]
        public LocalizedString LocalizedVariantNames { get; private set; }

        /// <summary>
        /// Every product that is not a system product requires tax.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsTaxMandatory => !IsSystemProduct;


        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsMultiproduct => ProductType == ProductTypes.MultiProduct;

        /// <summary>
        /// Equivalent to "not a multi-product, or UseBasePrice is set". A MultiProduct with
        /// UseBasePrice false gives false; any other product type gives true whatever UseBasePrice
        /// holds.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool HasOwnPrice => ProductType != ProductTypes.MultiProduct || (ProductType == ProductTypes.MultiProduct && UseBasePrice);

        /// <summary>
        /// A null LocalizedProductNames, or a null result from the lookup, falls back to
        /// ProductName. A null languageCode passes a null code to the lookup.
        /// </summary>
        public string GetProductName(LanguageCode languageCode) => LocalizedProductNames?.GetValueOrDefault(languageCode?.Code) ?? ProductName;

        /// <summary>
        /// Same fallback as GetProductName, using LocalizedVariantNames and VariantName.
        /// </summary>
        public string GetProductVariantName(LanguageCode languageCode) => LocalizedVariantNames?.GetValueOrDefault(languageCode?.Code) ?? VariantName;

        public override OrderedProduct CopyOf()
        {
            // Going through the public constructor repeats its checks, so an instance that
            // protobuf filled with an empty id or a blank name throws here. Optional value objects
            // are copied with CopyOf and nulls stay null; strings and Guids are immutable and are
            // passed as they are.
            return new OrderedProduct(ProductId, ProductName, ProductType, VariantId, VariantName, VariantType,
                                      HasVariants, ProductGroupId, ProductGroupName, GlassesPerBottle,
                                      UseBasePrice, ProductNumber,
                                      VariantNumber, Position?.CopyOf(), StorageInfo?.CopyOf(), SubProductQuantity?.CopyOf(),
                                      SubProductId, LocalizedProductNames?.CopyOf(), LocalizedVariantNames?.CopyOf());
        }

        [Obsolete("Use GetLocalizedDisplayName method instead.")]
        public string GetDisplayName()
        {
            // Picks the variant name when HasVariants is true, so a product sharing a price group
            // with a Standard variant shows its variant name.
            return HasVariants
                ? VariantName
                : ProductName;
        }

        /// <summary>
        /// The same choice as GetDisplayName, with each name resolved through the localized lookup
        /// and its fallback. A null languageCode leads to a lookup with a null code.
        /// </summary>
        public string GetLocalizedDisplayName(LanguageCode languageCode = null)
        {
            return HasVariants
                ? GetProductVariantName(languageCode)
                : GetProductName(languageCode);
        }

        /// <summary>
        /// HasVariants is not compared, so two instances that differ only in it are equal.
        /// IsSystemProduct follows from ProductType and adds no separate condition.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return VariantId;
            yield return VariantName;
            yield return VariantType;
            yield return ProductId;
            yield return ProductName;
            yield return ProductType;
            yield return ProductGroupId;
            yield return ProductGroupName;
            yield return GlassesPerBottle;
            yield return UseBasePrice;
            yield return IsSystemProduct;
            yield return ProductNumber;
            yield return VariantNumber;
            yield return Position;
            yield return StorageInfo;
            yield return SubProductQuantity;
            yield return SubProductId;
            yield return LocalizedProductNames;
            yield return LocalizedVariantNames;
        }
    }
}
