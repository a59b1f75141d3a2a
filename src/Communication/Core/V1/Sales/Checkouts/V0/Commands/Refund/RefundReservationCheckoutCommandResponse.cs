/*
 * Response to a refund request, holding a reference string and the refunded amount as protobuf
 * fields 1 and 2. Public setters let protobuf-net fill them in after calling the private
 * constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Refund;

[ProtoContract]
public class RefundReservationCheckoutCommandResponse
{
    public RefundReservationCheckoutCommandResponse(string refundReference, decimal refundedAmount)
    {
        RefundReference = refundReference;
        RefundedAmount = refundedAmount;
    }

    private RefundReservationCheckoutCommandResponse() { }

    /// <summary>Gets or sets the refund reference.</summary>
    [ProtoMember(1)]
    public string RefundReference { get; set; }

    /// <summary>Gets or sets the amount refunded.</summary>
    [ProtoMember(2)]
    public decimal RefundedAmount { get; set; }
}
