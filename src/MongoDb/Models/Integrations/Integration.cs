/*
 * Stores every kind of integration in one shape. A few shared fields sit at the top level, and the
 * full typed settings object is kept as a JsonNode, with Type naming which settings class the node
 * holds. Each typed constructor copies the shared fields, fixes Type and serializes the whole
 * settings object into Settings. The matching explicit operator checks Type and deserializes the
 * node back. Building from one typed object and casting back to the same type is the supported
 * round trip; casting to any other type throws.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.Integrations;

using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Abstractions;
using Databases;
using Dtos;
using Enums;
using MessageQueue.Events.WebHooks;
using ValueObjects;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Integration", Version = "1.2")]
public class Integration
        : IArchiveModel, ICacheableDto, IVersionableDto
{
        /// <summary>
        /// Used when loading from storage. Type and Settings are taken as stored and are not
        /// checked against each other here; a mismatch only shows up when an explicit cast runs.
        /// </summary>
        [JsonConstructor]
        public Integration(
                Guid id,
                Guid tenantId,
                Guid? outletId, 
                bool isActive, 
                IntegrationTypes type,
                JsonNode settings)
        {
                Id = id;
                TenantId = tenantId;
                OutletId = outletId;
                IsActive = isActive;
                Type = type;
                Settings = settings;
        }

        /// <summary>
        /// The shared top-level fields are copied once, at construction. Settings comes from
        /// SerializeToNode with default options, so the node keeps the C# property names, and the
        /// explicit operators read it back with default options too. OutletId is a non-nullable
        /// Guid on this settings type, so the top-level OutletId always has a value for wrappers
        /// built here.
        /// </summary>
        public Integration(OmniboostIntegration omniboostIntegration)
        {
                Id = omniboostIntegration.Id;
                TenantId = omniboostIntegration.TenantId;
                OutletId = omniboostIntegration.OutletId;
                IsActive = omniboostIntegration.IsActive;
                Type = IntegrationTypes.Omniboost;
                Settings = JsonSerializer.SerializeToNode(omniboostIntegration);
        }

        /// <summary>
        /// Same pattern as the other typed constructors. Type is fixed to PublicApi, and the whole
        /// object, including nested webhook URLs and the integrator, becomes the Settings node.
        /// </summary>
        public Integration(PublicApiIntegration publicApiIntegration)
        {
                Id = publicApiIntegration.Id;
                TenantId = publicApiIntegration.TenantId;
                OutletId = publicApiIntegration.OutletId;
                IsActive = publicApiIntegration.IsActive;
                Type = IntegrationTypes.PublicApi;
                Settings = JsonSerializer.SerializeToNode(publicApiIntegration);
        }

        public Integration(Retain24Integration retain24Integration)
        {
                Id = retain24Integration.Id;
                TenantId = retain24Integration.TenantId;
                OutletId = retain24Integration.OutletId;
                IsActive = retain24Integration.IsActive;
                Type = IntegrationTypes.Retain24;
                Settings = JsonSerializer.SerializeToNode(retain24Integration);
        }

        public Integration(MpsGiftCardIntegration mpsGiftCardIntegration)
        {
                Id = mpsGiftCardIntegration.Id;
                TenantId = mpsGiftCardIntegration.TenantId;
                OutletId = mpsGiftCardIntegration.OutletId;
                IsActive = mpsGiftCardIntegration.IsActive;
                Type = IntegrationTypes.MpsGiftCard;
                Settings = JsonSerializer.SerializeToNode(mpsGiftCardIntegration);
        }

        public Guid Id { get; }

        public IntegrationTypes Type { get; }

        public Guid TenantId { get; }

        public Guid? OutletId { get; }

        public bool IsActive { get; }

        /// <summary>
        /// Holds the serialized typed settings, including their own copies of the shared fields.
        /// The explicit operators read only this node, never the top-level copies.
        /// </summary>
        public JsonNode Settings { get; }
        
        /// <summary>
        /// Throws InvalidCastException before any parsing when Type names another integration kind.
        /// A null result from Deserialize, as happens for a JSON null, becomes
        /// InvalidOperationException.
        /// </summary>
        public static explicit operator PublicApiIntegration(Integration wrapper)
        {
                if (wrapper.Type != IntegrationTypes.PublicApi)
                {
                        throw new InvalidCastException($"Cannot cast {wrapper.Type} to {nameof(PublicApiIntegration)}");
                }

                return JsonSerializer.Deserialize<PublicApiIntegration>(wrapper.Settings)
                        ?? throw new InvalidOperationException($"Failed to deserialize {nameof(PublicApiIntegration)}");
        }

        public static explicit operator OmniboostIntegration(Integration wrapper)
        {
                    if (wrapper.Type != IntegrationTypes.Omniboost)
                    {
                        throw new InvalidCastException($"Cannot cast {wrapper.Type} to {nameof(OmniboostIntegration)}");
                    }

                    return JsonSerializer.Deserialize<OmniboostIntegration>(wrapper.Settings)
                        ?? throw new InvalidOperationException($"Failed to deserialize {nameof(OmniboostIntegration)}");
        }

        public static explicit operator Retain24Integration(Integration wrapper)
        {
                if (wrapper.Type != IntegrationTypes.Retain24)
                {
                        throw new InvalidCastException($"Cannot cast {wrapper.Type} to {nameof(Retain24Integration)}");
                }
                return JsonSerializer.Deserialize<Retain24Integration>(wrapper.Settings)
                        ?? throw new InvalidOperationException($"Failed to deserialize {nameof(Retain24Integration)}");
        }
        /// <summary>
        /// Each cast deserializes a fresh object from Settings, so two casts of the same wrapper
        /// yield separate instances.
        /// </summary>
        public static explicit operator MpsGiftCardIntegration(Integration wrapper)
        {
                if (wrapper.Type != IntegrationTypes.MpsGiftCard)
                {
                        throw new InvalidCastException($"Cannot cast {wrapper.Type} to {nameof(MpsGiftCardIntegration)}");
                }

                return JsonSerializer.Deserialize<MpsGiftCardIntegration>(wrapper.Settings)
                        ?? throw new InvalidOperationException($"Failed to deserialize {nameof(MpsGiftCardIntegration)}");
        }

        /// <summary>
        /// Not part of Settings and not set by any constructor.
        /// </summary>
        public IArchiveMetadata? ArchiveMetadata { get; set; }
}

public class Integrator(
        string name,
        string email) : IDto
{
        public string Name { get; } = name;

        public string Email { get; } = email;
}

/// <summary>
/// Pairs a webhook kind with its URL; both settings types that use it keep a list of these.
/// </summary>
public class WebHookUrl(
        WebhookUrlTypes type,
        string url) : IDto
{
        public WebhookUrlTypes Type { get; } = type;

        public string Url { get; } = url;
}

/// <summary>
/// A single-flag object nested in PublicApiIntegration. Its one public constructor is what
/// System.Text.Json binds when Settings is read back.
/// </summary>
public class SmsOverrideSettings(
        bool overrideCheckoutStatusSms)
{
        public bool OverrideCheckoutStatusSms { get; } = overrideCheckoutStatusSms;
}

public class PublicApiIntegration
        : IDto
{
        /// <summary>
        /// Marked for System.Text.Json so the explicit operator can rebuild it from Settings.
        /// Parameters bind to properties by name without regard to case, which is how hmacSecret
        /// reaches HMACSecret. Lists and nested objects are kept as given, with no null
        /// replacement.
        /// </summary>
        [JsonConstructor]
        public PublicApiIntegration(
                Guid id,
                Guid tenantId,
                Guid? outletId,
                bool isActive,
                int errorCount,
                IntegrationCategories integrationCategory,
                List<WebHookUrl> webhookUrls,
                Integrator integrator,
                bool useProductJsonTemplate,
                string hmacSecret,
                EmailOverrideSettings emailOverrideSettings,
                SmsOverrideSettings smsOverrideSettings,
                string integrationTenantUserName,
                DateTime created,
                DateTime modified,
                bool syncInvoices)
        {
                Id = id;
                TenantId = tenantId;
                OutletId = outletId;
                IsActive = isActive;
                ErrorCount = errorCount;
                IntegrationCategory = integrationCategory;
                WebhookUrls = webhookUrls;
                Integrator = integrator;
                UseProductJsonTemplate = useProductJsonTemplate;
                HMACSecret = hmacSecret;
                EmailOverrideSettings = emailOverrideSettings;
                SmsOverrideSettings = smsOverrideSettings;
                IntegrationTenantUserName = integrationTenantUserName;
                Created = created;
                Modified = modified;
                SyncInvoices = syncInvoices;
        }

        public Guid Id { get; }

        public Guid TenantId { get; }

        public Guid? OutletId { get; }

        public bool IsActive { get; }

        public int ErrorCount { get; }

        public IntegrationCategories IntegrationCategory { get; }

        public List<WebHookUrl> WebhookUrls { get; }

        public Integrator Integrator { get; }

        public bool UseProductJsonTemplate { get; }

        public string HMACSecret { get; }

        public EmailOverrideSettings EmailOverrideSettings { get; }

        public SmsOverrideSettings SmsOverrideSettings { get; }

        public string IntegrationTenantUserName { get; }

        public DateTime Created { get; }

        public DateTime Modified { get; }

        public bool SyncInvoices { get; }
}

/// <summary>
/// The primary constructor is the only public one, so System.Text.Json uses it when the explicit
/// operator deserializes Settings; each parameter fills the property of the same name.
/// </summary>
public class Retain24Integration(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        Guid? outletId,
        bool isActive,
        int errorCount,
        IntegrationCategories integrationCategory,
        string clientCertificate,
        string clientCertificatePassword,
        bool sellRetain24GiftCards) 
        : IDto
{
    public Guid Id { get; } = id;

    public DateTime Created { get; } = created;

    public DateTime Modified { get; } = modified;

    public Guid TenantId { get; } = tenantId;

    public Guid? OutletId { get; } = outletId;

    public bool IsActive { get; } = isActive;

    public int ErrorCount { get; } = errorCount;

    public IntegrationCategories IntegrationCategory { get; } = integrationCategory;

    public string ClientCertificate { get; } = clientCertificate;

    public string ClientCertificatePassword { get; } = clientCertificatePassword;

    public bool SellRetain24GiftCards { get; } = sellRetain24GiftCards;
}

/// <summary>
/// Carries the same shared fields as the other settings types, plus a terminal id, two selling
/// flags and an optional DiscountId.
/// </summary>
public class MpsGiftCardIntegration(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        Guid? outletId,
        bool isActive,
        int errorCount,
        IntegrationCategories integrationCategory,
        string mpsTerminalId,
        bool sellMpsGiftCards,
        bool enableOnExpress,
        Guid? discountId)
        : IDto
{
    public Guid Id { get; } = id;

    public DateTime Created { get; } = created;

    public DateTime Modified { get; } = modified;

    public Guid TenantId { get; } = tenantId;

    public Guid? OutletId { get; } = outletId;

    public bool IsActive { get; } = isActive;

    public int ErrorCount { get; } = errorCount;

    public IntegrationCategories IntegrationCategory { get; } = integrationCategory;

    public string MpsTerminalId { get; } = mpsTerminalId;

    public bool SellMpsGiftCards { get; } = sellMpsGiftCards;

    public bool EnableOnExpress { get; } = enableOnExpress;

    public Guid? DiscountId { get; } = discountId;
}

/// <summary>
/// OutletId is required here, unlike in the other settings types. webhookUrls is kept as given, so
/// a null list stays null through a round trip via Settings.
/// </summary>
public class OmniboostIntegration(
        Guid id,
        Guid tenantId,
        Guid outletId,
        bool isActive,
        int errorCount,
        IntegrationCategories integrationCategory,
        string integrationTypeKey,
        List<WebHookUrl> webhookUrls,
        DateTime created,
        DateTime modified,
        bool syncInvoices) 
        : IDto
{
    public Guid Id { get; } = id;

    public Guid TenantId { get; } = tenantId;

    public Guid OutletId { get; } = outletId;

    public bool IsActive { get; } = isActive;

    public int ErrorCount { get; } = errorCount;

    public IntegrationCategories IntegrationCategory { get; } = integrationCategory;

    public string IntegrationTypeKey { get; } = integrationTypeKey;

    public List<WebHookUrl> WebhookUrls { get; } = webhookUrls;

    public DateTime Created { get; } = created;

    public DateTime Modified { get; } = modified;

    public bool SyncInvoices { get; } = syncInvoices;
}
