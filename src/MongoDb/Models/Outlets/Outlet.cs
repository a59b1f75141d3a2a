/*
 * Immutable model of an outlet, stored in MongoDB and cached in Redis. It covers identity and
 * tenant, legal and contact details, address, time zone, branding, voucher and tip settings, order
 * format rules and the delivery area. It also embeds several collections: opening hours, cuisines,
 * fees, decline reasons, per-format settings and key/value settings. The JSON constructor takes
 * forty-three values and assigns each one to a matching get-only property with no validation, so
 * nulls, empty strings and empty collections pass through unchanged. Only ArchiveMetadata can be
 * changed after construction.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
/// <summary>
/// Both storage entries use the class name as the collection name. MongoDB documents are at model
/// version 1.3, while Redis copies expire after 3600 seconds (one hour) at version 1.0.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = nameof(Outlet), Version = "1.3")]
[DatabaseModelProperties(DatabaseType.Redis, CollectionName = nameof(Outlet), TimeToLiveSeconds = 3600, Version = "1.0")]
public class Outlet : ICacheableDto, IVersionableDto, IArchiveModel
{
    #region ctor

    /// <summary>
    /// Deserialization matches each parameter to the property of the same name, ignoring case. A
    /// new get-only property therefore also needs a matching parameter here, or its value is never
    /// read from JSON.
    /// </summary>
    [JsonConstructor]
    public Outlet(
        Guid id,
        Guid tenantId,
        DateTime created,
        DateTime modified,
        string name,
        string timeZoneId,
        IReadOnlyCollection<OpeningHours> openingHours,
        DateTime? disabled,
        DateTime? deleted,
        string legalName,
        Address address,
        string telephoneNumber,
        string businessNumber,
        OutletOptions options,
        string urlSlug,
        TimeOnly autoOrderVoucherBasisTime,
        bool generateAutoOrderVoucherBasis,
        int? autoOrderVoucherBasisHour,
        VoucherTracking voucherTracking,
        string verificationSeries,
        TipSettings tipSettings,
        EmailAddress email,
        Guid? logoId,
        string color,
        string smsSenderId,
        string languageCode,
        Guid? headerImageId,
        Guid? accountManagerId,
        AdyenPaymentSettings paymentSettings,
        bool showAvailableProductsFromOtherOrderFormats,
        bool available,
        int autoAcceptOrderModes,
        OrderFormats supportedOrderFormats,
        OrderFormats disabledOrderFormats,
        int blockedVisibilities,
        DateTime? lastOrderFromCheckout,
        DateTime? lastOrderFromCheck,
        Geofence deliveryArea,
        IReadOnlyCollection<OutletCuisine> cuisines,
        IReadOnlyCollection<OutletFee> fees,
        IReadOnlyCollection<OrderDeclineReason> declineReasons,
        IReadOnlyCollection<OutletOrderFormatSettings> orderFormatSettings,
        IReadOnlyCollection<OutletSettings> settings
        )
    {
        Id = id;
        TenantId = tenantId;
        Created = created;
        Modified = modified;
        Name = name;
        TimeZoneId = timeZoneId;
        OpeningHours = openingHours;
        Disabled = disabled;
        Deleted = deleted;
        LegalName = legalName;
        Address = address;
        TelephoneNumber = telephoneNumber;
        BusinessNumber = businessNumber;
        Options = options;
        UrlSlug = urlSlug;
        // The voucher basis time (TimeOnly), the generate flag and the nullable hour are stored
        // independently. Nothing here keeps them consistent, for example the hour may be null
        // while generation is switched on.
        AutoOrderVoucherBasisTime = autoOrderVoucherBasisTime;
        GenerateAutoOrderVoucherBasis = generateAutoOrderVoucherBasis;
        AutoOrderVoucherBasisHour = autoOrderVoucherBasisHour;
        VoucherTracking = voucherTracking;
        VerificationSeries = verificationSeries;
        TipSettings = tipSettings;
        Email = email;
        LogoId = logoId;
        Color = color;
        SmsSenderId = smsSenderId;
        LanguageCode = languageCode;
        HeaderImageId = headerImageId;
        AccountManagerId = accountManagerId;
        PaymentSettings = paymentSettings;
        ShowAvailableProductsFromOtherOrderFormats = showAvailableProductsFromOtherOrderFormats;
        Available = available;
        // Kept as a raw int rather than an enum type, so any integer in the stored document is
        // accepted as it is.
        AutoAcceptOrderModes = autoAcceptOrderModes;
        // Supported and disabled order formats are two separate values of the same type, and the
        // constructor does not reconcile them with each other.
        SupportedOrderFormats = supportedOrderFormats;
        DisabledOrderFormats = disabledOrderFormats;
        // Also a raw int, accepted without any range or value check.
        BlockedVisibilities = blockedVisibilities;
        // Two separate nullable timestamps, one for the last order from checkout and one for the
        // last order from check. They are set independently.
        LastOrderFromCheckout = lastOrderFromCheckout;
        LastOrderFromCheck = lastOrderFromCheck;
        DeliveryArea = deliveryArea;
        Cuisines = cuisines;
        Fees = fees;
        DeclineReasons = declineReasons;
        OrderFormatSettings = orderFormatSettings;
        Settings = settings;
    }
    #endregion ctor

    /// <summary>
    /// The private parameterless constructor leaves every property at its default value, so the
    /// strings, embedded settings objects and collections are null.
    /// </summary>
    private Outlet()
    {
    }

    #region Properties
    public Guid Id { get; }
    public Guid TenantId { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public string Name { get; }
    public string TimeZoneId { get; }
    public IReadOnlyCollection<OpeningHours> OpeningHours { get; }
    /// <summary>
    /// Disabled and Deleted are separate nullable timestamps. The model does not make either one
    /// imply the other.
    /// </summary>
    public DateTime? Disabled { get; }
    public DateTime? Deleted { get; }
    public string LegalName { get; }
    public Address Address { get; }
    public string TelephoneNumber { get; }
    public string BusinessNumber { get; }
    public OutletOptions Options { get; }
    public string UrlSlug { get; }
    public TimeOnly AutoOrderVoucherBasisTime { get; }
    public bool GenerateAutoOrderVoucherBasis { get; }
    public int? AutoOrderVoucherBasisHour { get; }
    public VoucherTracking VoucherTracking { get; }
    public string VerificationSeries { get; }
    public TipSettings TipSettings { get; }
    public EmailAddress Email { get; }
    public Guid? LogoId { get; }
    public string Color { get; }
    public string SmsSenderId { get; }
    public string LanguageCode { get; }
    public Guid? HeaderImageId { get; }
    public Guid? AccountManagerId { get; }
    public AdyenPaymentSettings PaymentSettings { get; }
    public bool ShowAvailableProductsFromOtherOrderFormats { get; }
    public bool Available { get; }
    public int AutoAcceptOrderModes { get; }
    public OrderFormats SupportedOrderFormats { get; }
    public OrderFormats DisabledOrderFormats { get; }
    public int BlockedVisibilities { get; }
    public DateTime? LastOrderFromCheckout { get; }
    public DateTime? LastOrderFromCheck { get; }
    public Geofence DeliveryArea { get; }
    public IReadOnlyCollection<OutletCuisine> Cuisines { get; }
    public IReadOnlyCollection<OutletFee> Fees { get; }
    public IReadOnlyCollection<OrderDeclineReason> DeclineReasons { get; }
    public IReadOnlyCollection<OutletOrderFormatSettings> OrderFormatSettings { get; }
    public IReadOnlyCollection<OutletSettings> Settings { get; }

    #endregion

    /// <summary>
    /// The only settable property. Neither constructor assigns it, so it is null until it is set
    /// after construction.
    /// </summary>
    public IArchiveMetadata ArchiveMetadata { get; set; }
}
