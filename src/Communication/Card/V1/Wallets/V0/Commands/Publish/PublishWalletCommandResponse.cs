/*
 * Reply listing the Print values produced by publishing; an empty list writes no entries, so a
 * receiver can get null instead of an empty list.
 */
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Publish;

[ProtoContract]
public class PublishWalletCommandResponse(List<Print> prints)
{
    private PublishWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public List<Print> Prints { get; private set; } = prints;
}
