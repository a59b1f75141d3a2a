/*
 * Records one integration exchange as a flat protobuf-net contract: the tenant, outlet and
 * integration ids, the entity type and direction, an optional external id and the data string. It
 * declares no sub DTOs, so BaseEvent.GetHighestVersion always yields 1.0 for this event.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events;

/// <summary>
/// The numbers 1 to 9 in the ProtoMember attributes identify each property on the wire. Renaming or
/// reordering properties is harmless, but changing a number breaks reading of messages already
/// written. The parameterless constructor lets protobuf-net create the instance before it fills the
/// properties.
/// </summary>
[ProtoContract]
public class IntegrationLogEvent : BaseEvent
{
    // Needed for protobuf-net
    public IntegrationLogEvent()
    {
    }
    
    public IntegrationLogEvent(Guid tenantId, Guid outletId, string identifier, Guid integrationId,
        IntegrationTypes integrationTypes, IntegrationLogEntityTypes integrationEntityType, Directions direction, string? externalId, string data)
    {
        TenantId = tenantId;
        OutletId = outletId;
        Identifier = identifier;
        IntegrationId = integrationId;
        IntegrationTypes = integrationTypes;
        IntegrationEntityType = integrationEntityType;
        Direction = direction;
        ExternalId = externalId;
        Data = data;
    }

    [ProtoMember(1)]
    public Guid TenantId { get; set; }
    
    [ProtoMember(2)]
    public Guid OutletId { get; set; }
    
    [ProtoMember(3)]
    public string Identifier { get; set; }

    [ProtoMember(4)]
    public Guid IntegrationId { get; set; }
    
    [ProtoMember(5)]
    public IntegrationTypes IntegrationTypes { get; set; }
    
    [ProtoMember(6)]
    public IntegrationLogEntityTypes IntegrationEntityType { get; set; }

    [ProtoMember(7)]
    public Directions Direction { get; set; }
    
    /// <summary>
    /// ExternalId is the only nullable string here. The other strings are not checked by the
    /// constructor.
    /// </summary>
    [ProtoMember(8)]
    public string? ExternalId { get; set; }

    [ProtoMember(9)]
    public string Data { get; set; }

    #region Versioning Implementation

    /// <inheritdoc />
    public override Version GetDtoVersion() => new(1, 0);

    /// <inheritdoc />
    protected override IEnumerable<Version> GetSubVersions() => Enumerable.Empty<Version>();
    
    #endregion
}
