/*
 * Models an immutable gift card, together with the product lines it can carry. The constructor
 * copies every value once, defaulting the card type to Value and replacing null product or
 * order-id lists with empty ones. Only ArchiveMetadata is settable afterwards. Two derived members
 * read the stored dates: IsPublished from SoldDate, and IsExpired from ExpiryDate compared against
 * the current day in an outlet's time zone.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.GiftCards;

using Abstractions;
using Databases;
using Dtos;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Card.Domain.Models.GiftCards;
using Enums;
using Weltetor.Wildcat.Shared.Extensions;
using ValueObjects;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "GiftCard", Version = "1.1")]
public class GiftCard
        : IArchiveModel, ICacheableDto, IVersionableDto
{
        /// <summary>
        /// Both serializers rebuild the card through this constructor because the properties are
        /// get-only, and parameters bind by name. A document without type reads as
        /// GiftCardTypes.Value.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public GiftCard(Guid id,
                DateTime created,
                DateTime modified,
                Guid tenantId,
                string giftCardNumber,
                CardNumberTypes? giftCardNumberType,
                DateTime? soldDate,
                DateTime? expiryDate,
                Money amount,
                Money balance,
                string giftCardShareKey,
                Guid? taxId,
                GiftCardProviderTypes providerType,
                string providerIdentifier,
                GiftCardTypes type = GiftCardTypes.Value,
                IReadOnlyCollection<GiftCardProductLine> products = null,
                IReadOnlyCollection<Guid> countedOrderIds = null)
        {
                Id = id;
                Created = created;
                Modified = modified;
                TenantId = tenantId;
                GiftCardNumber = giftCardNumber;
                GiftCardNumberType = giftCardNumberType;
                SoldDate = soldDate;
                ExpiryDate = expiryDate;
                Amount = amount;
                Balance = balance;
                GiftCardShareKey = giftCardShareKey;
                TaxId = taxId;
                ProviderType = providerType;
                ProviderIdentifier = providerIdentifier;
                Type = type;
                // After this step Products and CountedOrderIds are never null, even when the
                // caller or the stored document gave null.
                Products = products ?? [];
                CountedOrderIds = countedOrderIds ?? [];
        }

        public Guid Id { get; }

        public DateTime Created { get; }

        public DateTime Modified { get; }

        public Guid TenantId { get; }

        public string GiftCardNumber { get; }

        public CardNumberTypes? GiftCardNumberType { get; }

        public DateTime? SoldDate { get; }

        public DateTime? ExpiryDate { get; }

        public Money Amount { get; }

        public Money Balance { get; }

        public string GiftCardShareKey { get; }

        public Guid? TaxId { get; }

        public GiftCardProviderTypes ProviderType { get; }

        public string ProviderIdentifier { get; }

        public GiftCardTypes Type { get; }

        public IReadOnlyCollection<GiftCardProductLine> Products { get; }

        public IReadOnlyCollection<Guid> CountedOrderIds { get; }

        /// <summary>
        /// Computed from SoldDate and ignored by both serializers, so it is never written out and
        /// always matches the stored date. A card counts as published exactly when SoldDate has a
        /// value.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsPublished => SoldDate.HasValue;

        public IArchiveMetadata? ArchiveMetadata { get; set; }

        /// <summary>
        /// Compares calendar days only. The date part of the stored ExpiryDate is compared with
        /// today's date, where today is the current UTC time passed through ConvertFromUtc with the
        /// given zone id. A card whose expiry day equals the local current day is not yet expired;
        /// it counts as expired from the next local day on. When ExpiryDate is null this always
        /// returns false.
        /// </summary>
        public bool IsExpired(string outletTimeZoneId) =>
                ExpiryDate.HasValue && ExpiryDate.Value.Date < DateTime.UtcNow.ConvertFromUtc(outletTimeZoneId).Date;
}

/// <summary>
/// One product line on a card, filled by a primary constructor. Quantity is a whole number, while
/// RedeemedQuantity is decimal, so fractional redeemed values can be held.
/// </summary>
public class GiftCardProductLine(
        Guid id,
        Guid productId,
        Guid variantId,
        string name,
        string variantName,
        int quantity,
        decimal redeemedQuantity)
{
        public Guid Id { get; } = id;

        public Guid ProductId { get; } = productId;

        public Guid VariantId { get; } = variantId;

        public string? Name { get; } = name;

        public string? VariantName { get; } = variantName;

        public int Quantity { get; } = quantity;

        public decimal RedeemedQuantity { get; } = redeemedQuantity;
}
