/*
 * Carries one integration record over the message queue: its identity, tenant and optional outlet,
 * mode, type, category and active flag, plus one nullable settings or values object for each
 * external system. protobuf-net reads and writes it by the ProtoMember numbers. GetDtoVersion
 * reports the contract version that the remarks say to raise when the members change. The aliases
 * fix which namespace supplies each settings type. Retain24, MpsGiftCard, AdyenSettlementReport,
 * Raindance and Stammy settings come from Weltetor.Wildcat.Shared.Models.Integrations.Settings.
 * The others come from the MessageQueue settings and values namespaces.
 */
using System;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Omniboost;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.PublicApi;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Planday;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Values.Omniboost;
using ProtoBuf;
using ComoSettings = Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.ComoSettings;
using Settings_MpsGiftCardSettings = Weltetor.Wildcat.Shared.Models.Integrations.Settings.MpsGiftCardSettings;
using Settings_AdyenSettlementReportSettings = Weltetor.Wildcat.Shared.Models.Integrations.Settings.AdyenSettlementReportSettings;
using AdyenSettings = Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.AdyenSettings;
using Settings_RaindanceSettings = Weltetor.Wildcat.Shared.Models.Integrations.Settings.RaindanceSettings;
using Settings_Retain24Settings = Weltetor.Wildcat.Shared.Models.Integrations.Settings.Retain24Settings;
using MaitresSettings = Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Maitres.MaitresSettings;
using PenguinLockersSettings = Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Lockers.Penguin.PenguinLockersSettings;
using Settings_StammySettings = Weltetor.Wildcat.Shared.Models.Integrations.Settings.StammySettings;
using SurfboardSettings = Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.SurfboardSettings;
using WoltSettings = Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Wolt.WoltSettings;
using IntegrationSettingsCaspecoSettings = Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.CaspecoSettings;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations;

/// <summary>
///     Represents integration data to and from publisher.
/// </summary>
/// <remarks>
///     If new member is added. Heavily depending on the context.
///     Version should be updated according to following rules:
///     E.g. Current version is 4.5:
///     - 4.6 - if the change is backward-compatible and could be released as a minor version
///     - 5.0 - if the change is breaking and consumers will be failing to parse messages
///     If new version is released, alter version override in
///     <see cref="Integration.GetDtoVersion" />
/// </remarks>
[ProtoContract]
public class Integration : IMessageQueueDto
{
    /// <summary>
    /// Copies each argument into the property of the same name and does no checks or defaulting, so
    /// a null passed for any optional settings object stays null. The parameters list Stammy
    /// settings after Maitres, but Stammy is wire member 18 and Maitres is 20; this causes no harm
    /// because assignment is by name.
    /// </summary>
    public Integration(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        Guid? outletId,
        IntegrationModes mode,
        IntegrationTypes type,
        string? name,
        IntegrationCategories category,
        bool isActive,
        Settings_Retain24Settings? retain24Settings,
        Settings_MpsGiftCardSettings? mpsGiftCardSettings,
        Settings_AdyenSettlementReportSettings? adyenSettlementReportSettings,
        Settings_RaindanceSettings? raindanceSettings,
        PublicApiSettings? publicApiSettings,
        OmniboostSettings? omniboostSettings,
        OmniboostValues? omniboostValues,
        ComoSettings? comoSettings,
        MaitresSettings? maitresSettings,
        Settings_StammySettings? stammySettings,
        AdyenSettings? adyenSettings,
        SurfboardSettings? surfboardSettings,
        Values.Surfboard.SurfboardValues? surfboardValues,
        WoltSettings? woltSettings,
        PenguinLockersSettings? penguinLockersSettings,
        IntegrationSettingsCaspecoSettings? caspecoSettings,
        PlandaySettings? plandaySettings
    )
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        OutletId = outletId;
        Mode = mode;
        Type = type;
        Name = name;
        Category = category;
        IsActive = isActive;
        Retain24Settings = retain24Settings;
        MpsGiftCardSettings = mpsGiftCardSettings;
        AdyenSettlementReportSettings = adyenSettlementReportSettings;
        RaindanceSettings = raindanceSettings;
        PublicApiSettings = publicApiSettings;
        // This assignment is out of parameter order. Each line pairs a property with its
        // same-named argument, so reordering these statements changes nothing.
        StammySettings = stammySettings;
        OmniboostSettings = omniboostSettings;
        OmniboostValues = omniboostValues;
        ComoSettings = comoSettings;
        MaitresSettings = maitresSettings;
        AdyenSettings = adyenSettings;
        SurfboardSettings = surfboardSettings;
        SurfboardValues = surfboardValues;
        WoltSettings = woltSettings;
        PenguinLockersSettings = penguinLockersSettings;
        CaspecoSettings = caspecoSettings;
        PlandaySettings = plandaySettings;
    }

    /// <summary>
    /// Lets protobuf-net create an empty instance and then set each property it finds in the
    /// message. Members missing from a message keep their defaults, so a message without field 27
    /// leaves PlandaySettings null.
    /// </summary>
    public Integration()
    {
    }

    /// <summary>
    /// The ProtoMember numbers, not the property names, identify each field on the wire. Changing
    /// or reusing a number makes existing messages decode into the wrong property, so a new member
    /// takes the next free number, 28.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; set; }

    [ProtoMember(2)] public DateTime Created { get; set; }

    [ProtoMember(3)] public DateTime Modified { get; set; }

    [ProtoMember(4)] public Guid TenantId { get; set; }

    [ProtoMember(5)] public Guid? OutletId { get; set; }

    /// <summary>
    /// Enums are written as their numeric values, so renumbering an enum member changes what
    /// readers of older messages see.
    /// </summary>
    [ProtoMember(6)] public IntegrationModes Mode { get; set; }

    [ProtoMember(7)] public IntegrationTypes Type { get; set; }

    [ProtoMember(8)] public string? Name { get; set; }

    [ProtoMember(9)] public IntegrationCategories Category { get; set; }

    [ProtoMember(10)] public bool IsActive { get; set; }

    [ProtoMember(11)] public Settings_Retain24Settings? Retain24Settings { get; set; }

    [ProtoMember(12)] public Settings_MpsGiftCardSettings? MpsGiftCardSettings { get; set; }

    [ProtoMember(13)] public Settings_AdyenSettlementReportSettings? AdyenSettlementReportSettings { get; set; }

    [ProtoMember(14)] public Settings_RaindanceSettings? RaindanceSettings { get; set; }

    [ProtoMember(15)] public PublicApiSettings? PublicApiSettings { get; set; }

    [ProtoMember(16)] public OmniboostSettings? OmniboostSettings { get; set; }

    [ProtoMember(17)] public OmniboostValues? OmniboostValues { get; set; }

    [ProtoMember(18)] public Settings_StammySettings? StammySettings { get; set; }
    [ProtoMember(19)] public ComoSettings? ComoSettings { get; set; }

    [ProtoMember(20)] public MaitresSettings? MaitresSettings { get; set; }

    [ProtoMember(21)] public AdyenSettings? AdyenSettings { get; set; }

    [ProtoMember(22)] public SurfboardSettings? SurfboardSettings { get; set; }

    /// <summary>
    /// Uses a partial namespace path because no using directive or alias brings Values.Surfboard
    /// into scope.
    /// </summary>
    [ProtoMember(23)] public Values.Surfboard.SurfboardValues? SurfboardValues { get; set; }

    [ProtoMember(24)] public WoltSettings? WoltSettings { get; set; }

    [ProtoMember(25)] public PenguinLockersSettings? PenguinLockersSettings { get; set; }

    [ProtoMember(26)] public IntegrationSettingsCaspecoSettings? CaspecoSettings { get; set; }

    [ProtoMember(27)] public PlandaySettings? PlandaySettings { get; set; }

    public Version GetDtoVersion()
    {
        // Following the remarks' rule, a backward-compatible change such as adding member 28 would
        // move this to 2.13, and a breaking change would make it 3.0.
        return new Version(2, 12);
    }
}
