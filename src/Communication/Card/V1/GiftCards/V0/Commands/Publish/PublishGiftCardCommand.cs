/*
 * Asks to publish gift cards from a paid check. It carries the tenant, the full CheckModel, the
 * order number and the time of payment, serialized under protobuf-net fields 1 to 4. Setters are
 * private, so only the constructor or the serializer fills them.
 */
using MediatR;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;

[ProtoContract]
public class PublishGiftCardCommand
{
    public PublishGiftCardCommand(Guid tenantId, CheckModel check, long orderNo, DateTime paidAt)
    {
        TenantId = tenantId;
        Check = check;
        OrderNo = orderNo;
        PaidAt = paidAt;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private PublishGiftCardCommand()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public CheckModel Check { get; private set; }

    [ProtoMember(3)]
    public long OrderNo { get; private set; }

    [ProtoMember(4)]
    public DateTime PaidAt { get; private set; }
}
