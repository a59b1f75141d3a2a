using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

using Address = Weltetor.Wildcat.Shared.ValueObjects.Address;
using EmailAddress = Weltetor.Wildcat.Shared.ValueObjects.EmailAddress;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets;

/// <summary>
/// Represents one of potentially many outlets in a real-world scenario that are active for a tenant. This object contains information related to an outlet, for example it's name, id, and so on. Additionally it contains the time an outlet was created, modified, and if applicable, when it was set to disabled or when it was moved to the bin. This object is also the base required to link it to devices of different types.
/// </summary>
[ProtoContract]
public class Outlet
       : IMessageQueueDto
{
    /// <summary>
    /// Create a new instance of the <see cref="Outlet"/> type including all the needed dependencies.
    /// </summary>
    /// <param name="id">A unique id used to identify the outlet.</param>
    /// <param name="tenantId">A unique id of the tenant the outlet is for.</param>
    /// <param name="created">The date and time when the outlet was created.</param>
    /// <param name="modified">The date and time when the outlet was modified the last time.</param>
    /// <param name="name">The name of the outlet.</param>
    /// <param name="timeZoneId">
    /// The id that represents the time zone on a specific operating system.
    /// </param>
    /// <param name="openingHours">
    /// <para>
    /// The list of time intervals in which the outlet should be considered as open.
    /// </para>
    /// <para>
    /// Because of the ambiguity of a single date in terms of time zones the list might look
    /// wrong and messed up because the activities are to be considered in context of the
    /// tenant's time zone. The date and time given should instead be converted to the time
    /// zone of the outlet. On the other hand, the time could be given as an offset (in
    /// millisecond since midnight of the day in question), since the days of week will be
    /// equal for both time zones, hence then no conversion is required.
    /// </para>
    /// <para>
    /// From the perspective of the outlet, everything is handled in the time zone of the
    /// outlet.
    /// </para>
    /// </param>
    /// <param name="disabled">
    /// The UTC date and time the outlet was disabled or <see langword="null" /> if the outlet
    /// is not disabled.
    /// </param>
    /// <param name="deleted">
    /// The UTC date and time the outlet was moved to the bin or <see langword="null" /> if it
    /// was not moved to the bin.
    /// </param>
    /// <param name="legalName">The legal name of the company the outlet is for.</param>
    /// <param name="address">The <see cref="Address" /> of the company the outlet is part of.</param>
    /// <param name="telephoneNumber">Gets the telephone number of the company the outlet is part of.</param>
    /// <param name="businessNumber">
    /// Represents the customer number in the context of Stripe when we are not talking about
    /// preview tenants or outlets that are in <see cref="OutletStates.Factory"/>. This is the
    /// unique id of the customer resource and the unique id of the tenant can be used if no
    /// legal name, a unique business number, or the <see cref="Guid"/> of the tenant is
    /// available.
    /// </param>
    /// <param name="options">
    /// One or more options from the <see cref="OutletOptions"/> enum combined with an OR
    /// operator: '|'.
    /// </param>
    /// <param name="autoOrderVoucherBasisTime">Time for automated order voucher basis generation.</param>
    /// <param name="generateAutoOrderVoucherBasis">
    /// True if automated order voucher basis generation is enabled, otherwise false.
    /// </param>
    /// <param name="voucherTracking">Details for voucher tracking, nullable if not applicable.</param>
    /// <param name="custom1">A string for arbitrary usage.</param>
    /// <param name="custom2">A string for arbitrary usage.</param>
    /// <param name="custom3">A string for arbitrary usage.</param>
    /// <param name="custom4">A string for arbitrary usage.</param>
    /// <param name="verificationSeries">
    /// Represents the verification series. This has been added to allow the POS app to
    /// generate accountancy export files.
    /// </param>
    /// <param name="tipSettings">Represents the tip settings.</param>
    public Outlet(
        Guid id,
        Guid tenantId,
        DateTime created,
        DateTime modified,
        string name,
        string timeZoneId,
        List<OutletOpeningHours> openingHours,
        DateTime? disabled,
        DateTime? deleted,
        string legalName,
        Address address,
        string telephoneNumber,
        string businessNumber,
        OutletOptions options,
        TimeOnly autoOrderVoucherBasisTime,
        bool generateAutoOrderVoucherBasis,
        VoucherTracking voucherTracking,
        string custom1,
        string custom2,
        string custom3,
        string custom4,
        string custom5,
        string verificationSeries,
        TipSettings tipSettings,
        EmailAddress email,
        Guid? logoId,
        string color,
        bool enableGuestCountInPos,
        string smsSenderId,
        bool sendTicketsAutomaticallyToKDS,
        bool acceptAutomaticallyFromKDS,
        bool autoForwardTicketsInTicketFlow,
        bool enablePartiallyPrepareOrders,
        Guid? adyenFeeAccountId,
        string languageCode,
        InvoiceSalesInStandardZReport invoiceSalesInStandardZReport,
        bool enableWalletsInOutlet,
        decimal? minimumWalletTopUpValue,
        Guid? overdueWalletAccountId,
        bool topUpWalletsFromExpress,
        bool useSalesStartDateAsBookKeepingDate,
        bool selectInvoiceOrderTypePerTransaction,
        InvoiceOrderTypes defaultInvoiceOrderType,
        Guid? weltetorOrderMentuTreeId,
        Guid? weltetorOrderCompanyMenuTreeId,
        Guid? headerImageId,
        List<OutletExpressImage> outletExpressImages,
        Guid? accountManagerId)
    {
        // Assignment order does not matter, because every argument maps to exactly one property.
        // Custom5 is passed between custom4 and verificationSeries but is serialized under tag 46,
        // far from Custom1 to Custom4 at tags 18 to 21.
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
        AutoOrderVoucherBasisTime = autoOrderVoucherBasisTime;
        GenerateAutoOrderVoucherBasis = generateAutoOrderVoucherBasis;
        VoucherTracking = voucherTracking;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
        VerificationSeries = verificationSeries;
        TipSettings = tipSettings;
        Email = email;
        LogoId = logoId;
        Color = color;
        EnableGuestCountInPos = enableGuestCountInPos;
        SmsSenderId = smsSenderId;
        SendTicketsAutomaticallyToKDS = sendTicketsAutomaticallyToKDS;
        AcceptAutomaticallyFromKDS = acceptAutomaticallyFromKDS;
        AutoForwardTicketsInTicketFlow = autoForwardTicketsInTicketFlow;
        EnablePartiallyPrepareOrders = enablePartiallyPrepareOrders;
        AdyenFeeAccountId = adyenFeeAccountId;
        LanguageCode = languageCode;
        InvoiceSalesInStandardZReport = invoiceSalesInStandardZReport;
        EnableWalletsInOutlet = enableWalletsInOutlet;
        MinimumWalletTopUpValue = minimumWalletTopUpValue;
        OverdueWalletAccountId = overdueWalletAccountId;
        TopUpWalletsFromExpress = topUpWalletsFromExpress;
        UseSalesStartDateAsBookKeepingDate = useSalesStartDateAsBookKeepingDate;
        SelectInvoiceOrderTypePerTransaction = selectInvoiceOrderTypePerTransaction;
        DefaultInvoiceOrderType = defaultInvoiceOrderType;
        WeltetorOrderMentuTreeId = weltetorOrderMentuTreeId;
        WeltetorOrderCompanyMenuTreeId = weltetorOrderCompanyMenuTreeId;
        HeaderImageId = headerImageId;
        OutletExpressImages = outletExpressImages;
        AccountManagerId = accountManagerId;
    }

    /// <summary>
    /// Create a new instance of the <see cref="Outlet"/> type and uses the default constructor to instantiate that instance.
    /// <br/>
    /// An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public Outlet()
       : base()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    /// The unique identifier of this outlet.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    /// Gets the unique identifier of the tenant the outlet is for.
    /// </summary>
    [ProtoMember(2)]
    public Guid TenantId { get; set; }

    /// <summary>
    /// Gets the date and time when the outlet was created.
    /// </summary>
    [ProtoMember(3)]
    public DateTime Created { get; set; }

    /// <summary>
    /// Gets the date and time when the outlet was modified the last time.
    /// </summary>
    [ProtoMember(4)]
    public DateTime Modified { get; set; }

    /// <summary>
    /// Gets the name of the outlet.
    /// </summary>
    [ProtoMember(5)]
    public string Name { get; set; }

    /// <summary>
    /// <para>
    /// Gets the id that represents the time zone on a specific operating system.
    /// </para>
    /// On <b>Windows</b> this would be something like:
    /// <code>
    /// W. Europe Standard Time
    /// </code>
    /// on a <b>Unix</b> based systems, it would rather look like this:
    /// <code>
    /// Europe/Vienna
    /// </code>
    /// </summary>
    [ProtoMember(6)]
    public string TimeZoneId { get; set; }

    /// <summary>
    /// <para>
    /// Gets the list of time intervals in which the outlet should be considered as open.
    /// </para>
    /// <para>
    /// Because of the ambiguity of a single date in terms of time zones the list might look
    /// wrong and messed up because the activities are to be considered in context of the
    /// tenant's time zone. The date and time given should instead be converted to the time
    /// zone of the outlet. On the other hand, the time could be given as an offset (in
    /// millisecond since midnight of the day in question), since the days of week will be
    /// equal for both time zones, hence then no conversion is required.
    /// </para>
    /// <para>
    /// From the perspective of the outlet, everything is handled in the time zone of the
    /// outlet.
    /// </para>
    /// </summary>
    [ProtoMember(7)]
    public List<OutletOpeningHours> OpeningHours { get; set; }

    /// <summary>
    /// Gets the UTC date and time the outlet was disabled or <see langword="null" /> if the
    /// outlet is not disabled.
    /// </summary>
    [ProtoMember(8)]
    public DateTime? Disabled { get; set; }

    /// <summary>
    /// Gets the UTC date and time the outlet was moved to the bin or <see langword="null" /> if
    /// it was not moved to the bin.
    /// </summary>
    [ProtoMember(9)]
    public DateTime? Deleted { get; set; }

    /// <summary>
    /// Gets the legal name of the company the outlet is for.
    /// </summary>
    [ProtoMember(10)]
    public string LegalName { get; set; }

    /// <summary>
    /// Gets the <see cref="Address"/> of the company the outlet is part of.
    /// </summary>
    [ProtoMember(11)]
    public Address Address { get; set; }

    /// <summary>
    /// Gets the telephone number of the company the outlet is part of.
    /// </summary>
    [ProtoMember(12)]
    public string TelephoneNumber { get; set; }

    /// <summary>
    /// <para>
    /// Represents the customer number in the context of Stripe when we are not talking
    /// about preview tenants or outlets that are in <see cref="OutletStates.Factory"/>.
    /// </para>
    /// <para>
    /// This is the unique id of the customer resource and the unique id of the tenant can
    /// be used if no legal name, a unique business number, or the <see cref="Guid"/> of the
    /// tenant is available.
    /// </para>
    /// </summary>
    [ProtoMember(13)]
    public string BusinessNumber { get; set; }

    /// <summary>
    /// Gets one or more options from the <see cref="OutletOptions"/> enum combined
    /// with an OR operator: <c>'|'</c>
    /// </summary>
    [ProtoMember(14)]
    public OutletOptions Options { get; set; }

    /// <summary>
    /// Gets the time for automated order voucher basis generation.
    /// </summary>
    [ProtoMember(15)]
    public TimeOnly AutoOrderVoucherBasisTime { get; set; }

    /// <summary>
    /// Gets if automated order voucher basis generation should be performed.
    /// </summary>
    [ProtoMember(16)]
    public bool GenerateAutoOrderVoucherBasis { get; set; }

    /// <summary>
    /// Gets the voucher tracking for the outlet.
    /// </summary>
    [ProtoMember(17)]
    public VoucherTracking VoucherTracking { get; set; }

    /// <summary>
    /// A string for arbitrary usage.
    /// </summary>
    [ProtoMember(18)]
    public string Custom1 { get; set; }

    /// <summary>
    /// A string for arbitrary usage.
    /// </summary>
    [ProtoMember(19)]
    public string Custom2 { get; set; }

    /// <summary>
    /// A string for arbitrary usage.
    /// </summary>
    [ProtoMember(20)]
    public string Custom3 { get; set; }

    /// <summary>
    /// A string for arbitrary usage.
    /// </summary>
    [ProtoMember(21)]
    public string Custom4 { get; set; }

    /// <summary>
    /// Gets the verification series.
    /// </summary>
    /// <remarks>
    /// This has been added to allow for POS applications to create accountancy export files.
    /// </remarks>
    [ProtoMember(22)]
    public string VerificationSeries { get; set; }

    /// <summary>
    /// Gets the tip settings.
    /// </summary>
    [ProtoMember(23)]
    public TipSettings TipSettings { get; set; }

    /// <summary>
    /// Gets the email address.
    /// </summary>
    [ProtoMember(24)]
    public EmailAddress Email { get; set; }

    /// <summary>
    /// Tags jump from 24 to 27. Tags 25 and 26 are not used by any member shown. A tag number must
    /// keep one meaning on the wire, so a number that once carried another field should not be
    /// given a new one.
    /// </summary>
    [ProtoMember(27)]
    public Guid? LogoId { get; set; }

    /// <summary>
    /// Color is carried as a free string, and no format is enforced here.
    /// </summary>
    [ProtoMember(28)]
    public string Color { get; set; }

    /// <summary>
    /// Tag 29 is not used by any member shown, so the numbering jumps from 28 to 30.
    /// </summary>
    [ProtoMember(30)]
    public bool EnableGuestCountInPos { get; set; }

    [ProtoMember(31)]
    public string SmsSenderId { get; set; }

    [ProtoMember(32)]
    public bool SendTicketsAutomaticallyToKDS { get; set; }

    [ProtoMember(33)]
    public bool AcceptAutomaticallyFromKDS { get; set; }

    [ProtoMember(34)]
    public bool AutoForwardTicketsInTicketFlow { get; set; }

    [ProtoMember(35)]
    public bool EnablePartiallyPrepareOrders { get; set; }

    /// <summary>
    /// Null means no fee account is set for this outlet.
    /// </summary>
    [ProtoMember(36)]
    public Guid? AdyenFeeAccountId { get; set; }

    [ProtoMember(37)]
    public string LanguageCode { get; set; }

    [ProtoMember(38)]
    public InvoiceSalesInStandardZReport InvoiceSalesInStandardZReport { get; set; }

    [ProtoMember(39)]
    public bool EnableWalletsInOutlet { get; set; }

    /// <summary>
    /// Null means no minimum top-up value is set. This is distinct from zero.
    /// </summary>
    [ProtoMember(40)]
    public decimal? MinimumWalletTopUpValue { get; set; }

    [ProtoMember(41)]
    public Guid? OverdueWalletAccountId { get; set; }

    [ProtoMember(42)]
    public bool TopUpWalletsFromExpress { get; set; }

    [ProtoMember(43)]
    public bool UseSalesStartDateAsBookKeepingDate { get; set; }

    [ProtoMember(44)]
    public bool SelectInvoiceOrderTypePerTransaction { get; set; }

    [ProtoMember(45)]
    public InvoiceOrderTypes DefaultInvoiceOrderType { get; set; }

    /// <summary>
    /// A string for arbitrary usage.
    /// </summary>
    [ProtoMember(46)]
    public string Custom5 { get; set; }

    /// <summary>
    /// The property name is used exactly as it is on the wire contract. Renaming it in C# does not
    /// change the tag, but it does change the name seen by other serializers.
    /// </summary>
    [ProtoMember(47)]
    public Guid? WeltetorOrderMentuTreeId { get; set; }

    [ProtoMember(48)]
    public Guid? WeltetorOrderCompanyMenuTreeId { get; set; }

    [ProtoMember(49)]
    public Guid? HeaderImageId { get; set; }

    /// <summary>
    /// The list is stored by reference, as passed to the constructor. Protobuf serializes an empty
    /// list and a null list alike as no entries, so a receiver may get either one back.
    /// </summary>
    [ProtoMember(50)]
    public List<OutletExpressImage> OutletExpressImages { get; set; }

    /// <summary>
    /// Tag 51 is the highest tag in use. New members need a tag that has not yet been used.
    /// </summary>
    [ProtoMember(51)]
    public Guid? AccountManagerId { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => new Version(2, 4);
}

/// <summary>
/// A time-windowed image entry for the outlet. From and To are times of day with no date, so a
/// window such as 22:00 to 02:00 relies on the reader to handle wrap past midnight.
/// </summary>
[ProtoContract]
public class OutletExpressImage
{
    /// <summary>
    /// No check is made that From precedes To, and ImageId may be null.
    /// </summary>
    public OutletExpressImage(Guid id, Guid? imageId, TimeOnly from, TimeOnly to)
    {
        Id = id;
        ImageId = imageId;
        From = from;
        To = to;
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="OutletExpressImage" /> class.</summary>
    public OutletExpressImage()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public Guid? ImageId { get; set; }

    [ProtoMember(3)]
    public TimeOnly From { get; set; }

    [ProtoMember(4)]
    public TimeOnly To { get; set; }
}

/// <summary>
/// Primary-constructor type with protobuf attributes. The parameterless constructor fills every
/// property with its default, so Description starts as null.
/// </summary>
[ProtoContract]
public class OutletOpeningHours(
    HoursTypes type,
    TOpenHourDefinition openHourDefinition,
    OrderFormats orderFormat,
    string description,
    SortPosition position,
    bool isDefault)
{
    /// <summary>Gets or sets the type.</summary>
    [ProtoMember(1)]
    public HoursTypes Type { get; set; } = type;

    /// <summary>
    /// Gets or sets the open hour definition.
    /// </summary>
    [ProtoMember(2)]
    public TOpenHourDefinition OpenHourDefinition { get; set; } = openHourDefinition;

    /// <summary>Gets or sets the order format.</summary>
    [ProtoMember(3)]
    public OrderFormats OrderFormat { get; set; } = orderFormat;

    /// <summary>Gets or sets the description.</summary>
    [ProtoMember(4)]
    public string Description { get; set; } = description;

    /// <summary>Gets or sets the position.</summary>
    [ProtoMember(5)]
    public SortPosition Position { get; set; } = position;

    /// <summary>Gets or sets whether this is the default row.</summary>
    [ProtoMember(6)]
    public bool IsDefault { get; set; } = isDefault;

    /// <summary>Initializes a new instance of the <see
    /// cref="OutletOpeningHours" /> class.</summary>
    public OutletOpeningHours()
        : this(default, default, default, default, default, default)
    {
    }
}
