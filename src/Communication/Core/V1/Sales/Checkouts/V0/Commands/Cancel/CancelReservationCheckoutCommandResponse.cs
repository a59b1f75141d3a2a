/*
 * Response to a cancel request that carries only a success flag; the private parameterless
 * constructor lets protobuf-net build an instance and then set Success from field 1.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Cancel;

[ProtoContract]
public class CancelReservationCheckoutCommandResponse
{
    public CancelReservationCheckoutCommandResponse(bool success)
    {
        Success = success;
    }

    private CancelReservationCheckoutCommandResponse() { }

    /// <summary>Gets or sets whether the cancellation was successful.</summary>
    [ProtoMember(1)]
    public bool Success { get; set; }
}
