/*
 * Snapshot of a closed check passed to gift card publishing. It holds the check id, the optional
 * order, the client and tenant user that closed it, the outlet, its items and metadata, and the
 * currency. Items and Metadata are lists of the nested CheckItemModel and CheckMetadataModel,
 * serialized under fields 6 and 7.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;

[ProtoContract]
public class CheckModel
{
    public CheckModel(Guid id, Guid? orderId, Guid closedCheckClientId, Guid closedCheckTenantUserId, Guid outletId,
        List<CheckItemModel> items, List<CheckMetadataModel> metadata, CurrencyCode currencyCode)
    {
        Id = id;
        OrderId = orderId;
        ClosedCheckClientId = closedCheckClientId;
        ClosedCheckTenantUserId = closedCheckTenantUserId;
        OutletId = outletId;
        Items = items;
        Metadata = metadata;
        CurrencyCode = currencyCode;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private CheckModel()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    /// <summary>
    /// OrderId is nullable, so a check may arrive with no order attached.
    /// </summary>
    [ProtoMember(2)]
    public Guid? OrderId { get; private set; }

    [ProtoMember(3)]
    public Guid ClosedCheckClientId { get; private set; }

    [ProtoMember(4)]
    public Guid ClosedCheckTenantUserId { get; private set; }

    [ProtoMember(5)]
    public Guid OutletId { get; private set; }

    [ProtoMember(6)]
    public List<CheckItemModel> Items { get; private set; }

    [ProtoMember(7)]
    public List<CheckMetadataModel> Metadata { get; private set; }

    [ProtoMember(8)]
    public CurrencyCode CurrencyCode { get; private set; }
}
