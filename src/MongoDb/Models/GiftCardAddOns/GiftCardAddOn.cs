/*
 * Holds one gift-card add-on configuration for a tenant, optionally narrowed to an outlet, as an
 * immutable object. Every stored value comes in through the single constructor, which both JSON
 * libraries use to rebuild the object. Only ArchiveMetadata can change afterwards. List inputs
 * that arrive as null are replaced by empty collections, so readers need no null checks on
 * PredefinedAmounts or GiftProducts.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.GiftCardAddOns;

using Abstractions;
using Databases;
using Dtos;
using Enums;
using System.Text.Json.Serialization;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "GiftCardAddOn", Version = "1.2")]
public class GiftCardAddOn
        : IArchiveModel, ICacheableDto, IVersionableDto
{
        /// <summary>
        /// Both JSON libraries are pointed at this constructor because the properties have no
        /// setters, and each parameter binds to the property of the same name, so renaming a
        /// parameter stops stored JSON from loading into that property. With System.Text.Json a
        /// field missing from the JSON takes the parameter default, so documents without
        /// giftProducts, showProductImages or templates read as empty, false and null.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public GiftCardAddOn(Guid id,
                DateTime created,
                DateTime modified,
                Guid tenantId,
                Guid? outletId,
                bool isActive,
                IntegrationTypes integrationType,
                bool sellGiftCardsInPos,
                bool sellGiftCardsOnline,
                int giftCardValidityPeriod,
                Guid? overdueGiftCardAccountId,
                Guid? bannerImage,
                IReadOnlyCollection<decimal> predefinedAmounts,
                bool allowSMSSharing,
                IReadOnlyCollection<GiftCardAddOnGiftProduct> giftProducts = null,
                bool showProductImages = false,
                GiftCardTemplates? templates = null)
        {
                Id = id;
                Created = created;
                Modified = modified;
                TenantId = tenantId;
                OutletId = outletId;
                IsActive = isActive;
                IntegrationType = integrationType;
                SellGiftCardsInPos = sellGiftCardsInPos;
                SellGiftCardsOnline = sellGiftCardsOnline;
                GiftCardValidityPeriod = giftCardValidityPeriod;
                OverdueGiftCardAccountId = overdueGiftCardAccountId;
                BannerImage = bannerImage;
                // predefinedAmounts has no default value but is still null-coalesced, so an
                // explicit null becomes an empty collection.
                PredefinedAmounts = predefinedAmounts ?? [];
                AllowSMSSharing = allowSMSSharing;
                GiftProducts = giftProducts ?? [];
                ShowProductImages = showProductImages;
                Templates = templates;
        }

        public Guid Id { get; }

        public DateTime Created { get; }

        public DateTime Modified { get; }

        public Guid TenantId { get; }

        public Guid? OutletId { get; }

        public bool IsActive { get; }

        public IntegrationTypes IntegrationType { get; }

        public bool SellGiftCardsInPos { get; }

        public bool SellGiftCardsOnline { get; }

        public int GiftCardValidityPeriod { get; }

        public Guid? OverdueGiftCardAccountId { get; }

        public Guid? BannerImage { get; }

        public IReadOnlyCollection<decimal> PredefinedAmounts { get; }

        public bool AllowSMSSharing { get; }

        public IReadOnlyCollection<GiftCardAddOnGiftProduct> GiftProducts { get; }

        public bool ShowProductImages { get; }

        public GiftCardTemplates? Templates { get; }

        /// <summary>
        /// Not set by the constructor and the only settable member, so it is assigned after the
        /// object is built.
        /// </summary>
        public IArchiveMetadata? ArchiveMetadata { get; set; }
}
