/*
 * String constants naming message-queue topics: two migration topics, one name per entity kind,
 * and per-area event topics listed after the suffix marker.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

/// <summary>
/// Static class that cannot be instantiated; its names are referenced as Topics.Order and similar.
/// </summary>
public static class Topics
{
    /// <summary>
    /// The migration topic names use snake_case, unlike the single-word entity names below.
    /// </summary>
    public const string MetaMigrations = "meta_migrations";
    public const string DataMigration = "data_migration";
    
    
    /// <summary>
    /// Entity topics are lowercase words with no separators. Because these are const fields,
    /// referencing assemblies embed the string at compile time, so changing a value only reaches
    /// them after they are rebuilt.
    /// </summary>
    public const string Account = "account";
    public const string Discount = "discount";
    public const string Fee = "fee";
    public const string ProductGroup = "productgroup";
    public const string IdentityUser = "identityuser";
    public const string WayOfPayment = "wayofpayment";
    public const string Tax = "tax";
    public const string Check = "check";
    public const string Checkout = "checkout";
    public const string Order = "order";
    public const string Outlet = "outlet";
    public const string Tenant = "tenant";
    public const string TenantUser = "tenantuser";
    public const string AdminUser = "adminuser";
    public const string Customer = "customer";
    public const string OutletClient = "outletclient";
    public const string Table = "table";
    public const string LabourCost = "labourcost";
    public const string AuditLog = "auditlog";
    public const string Voucher = "voucher";
    public const string PermissionGroup = "permissiongroup";
    public const string Permission = "permission";
    public const string Integration = "integration";
    public const string IntegrationLog = "integrationlog";
    public const string ExternalIntegrationData = "externalintegrationdata";
    public const string Print = "print";
    public const string Template = "template";
    public const string Webhook = "webhook";
    /// <summary>
    /// The websocket topic has four separate siblings, for ticket, check, sales and checkout, and
    /// each is its own distinct string.
    /// </summary>
    public const string WebSocket = "websocket";
    public const string WebSocketTicket = "websocketticket";
    public const string WebSocketCheck = "websocketcheck";
    public const string WebSocketSales = "websocketsales";
    public const string WebSocketCheckout = "websocketcheckout";
    public const string GiftCard = "giftcard";
    public const string CashInOut = "cashinout";
    public const string SettlementReport = "settlementreport";
    public const string OutletClientGroup = "outletclientgroup";
    public const string SaleSource = "salesource";
    public const string ApiToken = "apitoken";
    public const string Printer = "printer";
    public const string PosClient = "posclient";
    public const string StarCloud = "starcloud";
    public const string Wallet = "wallet";
    public const string Environment = "environment";
    public const string PricePreset = "pricepreset";
    public const string UpsellGroup = "upsellgroup";
    public const string Company = "company";
    public const string Sms = "sms";
    public const string NotificationLog = "notificationlog";
    public const string License = "license";
    public const string LicensePool = "licensepool";
    public const string LicenseType = "licensetype";
    /// <summary>
    /// ExpressClient is the only entity topic value with an uppercase letter. Topic names are
    /// compared exactly, so this value differs from an all-lowercase spelling.
    /// </summary>
    public const string ExpressClient = "expressClient";
    public const string AccountManager = "accountmanager";
    public const string Seller = "seller";
    public const string VirtualPosClient = "virtualposclient";
    public const string AdyenIntegration = "adyenintegration";
    public const string Section = "section";
    public const string MenuTree = "menutree";
    public const string Product = "product";
    public const string GuestGroup = "guestgroup";
    public const string MediaItem = "mediaitem";
    public const string GiftCardAddOn = "giftcardaddon";
    /// <summary>
    /// The last entity topic; each topic name here is unique, so no two constants address the same
    /// topic.
    /// </summary>
    public const string TicketUnprinted = "ticketunprinted";
    
    
    //Suffix
    public const string TemplateIntegrationEvent = "template_integrationevents";
    /// <summary>
    /// Per-area event topics join an area prefix and a kind with an underscore; for example, core
    /// and internalcache give core_internalcache.
    /// </summary>
    public const string CoreIntegrationEvent = "core_integrationevents";
    public const string CoreInternalCache = "core_internalcache";
    public const string CoreCentralControlBoxEvent = "core_centralcontrolboxevents";
    public const string VoucherIntegrationEvent = "voucher_integrationevents";
    public const string CardIntegrationEvent = "card_integrationevents";
    public const string UserIntegrationEvent = "user_integrationevents";
    public const string NotificationWebhookEvent = "notification_webhookevents";
    public const string ArchiveIntegrationEvent = "archive_integrationevents";
    public const string StarCloudIntegrationEvent = "starcloud_integrationevents";
    /// <summary>
    /// The starcloud area has an entity topic above and its own integration and internal cache
    /// topics here.
    /// </summary>
    public const string StarCloudInternalCache = "starcloud_internalcache";
}
