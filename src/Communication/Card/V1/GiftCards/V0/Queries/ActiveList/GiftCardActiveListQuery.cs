/*
 * Protobuf-serialized query and reply: the query sends a tenant id and the reply returns a list of
 * GUIDs.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.ActiveList;

[ProtoContract]
public class ListActiveGiftCardsQuery
{
    /// <summary>
    /// Parameterless constructor for the serializer, which then fills the private setters.
    /// </summary>
    private ListActiveGiftCardsQuery() { }

    public ListActiveGiftCardsQuery(Guid tenantId)
    {
        TenantId = tenantId;
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }
}

[ProtoContract]
public class ListActiveGiftCardsQueryResponse
{
    private ListActiveGiftCardsQueryResponse() { }

    public ListActiveGiftCardsQueryResponse(List<Guid> items)
    {
        Items = items;
    }

    [ProtoMember(1)]
    public List<Guid> Items { get; private set; }
}
