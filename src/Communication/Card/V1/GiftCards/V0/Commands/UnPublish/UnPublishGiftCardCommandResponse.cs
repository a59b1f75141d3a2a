/*
 * Empty protobuf-net reply to an unpublish call. It carries no fields.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UnPublish;

[ProtoContract]
public class UnPublishGiftCardCommandResponse
{
}
