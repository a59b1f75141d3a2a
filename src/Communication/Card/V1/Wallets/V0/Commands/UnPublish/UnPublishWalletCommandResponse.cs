/*
 * Empty reply to unpublishing; it has no members and carries no fields.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UnPublish;

[ProtoContract]
public class UnPublishWalletCommandResponse
{
}
