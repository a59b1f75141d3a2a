/*
 * Empty reply to cancelling a top-up; with no members it serializes to no fields.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp.Cancel;

[ProtoContract]
public class CancelTopUpWalletCommandResponse
{
}
