using MediatR;
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;

/// <summary>
/// Reply to a publish request that carries the prints to output.
/// </summary>
[ProtoContract]
public class PublishGiftCardCommandResponse
{
    public PublishGiftCardCommandResponse(List<Print> prints)
    {
        Prints = prints;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private PublishGiftCardCommandResponse()
    {
    }

    /// <summary>
    /// This setter is public, so the list can be replaced after deserialization.
    /// </summary>
    [ProtoMember(1)]
    public List<Print> Prints { get; set; }
}
