/*
 * Protobuf reply holding a draft flag plus order and refund counts, each field identified on the
 * wire by its ProtoMember number.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DraftInfo;

[ProtoContract]
public class DraftVoucherBasisInfoQueryResponse
{
    public DraftVoucherBasisInfoQueryResponse(bool hasDraft, int numberOfOrders, int numberOfRefunds)
    {
        HasDraft = hasDraft;
        NumberOfOrders = numberOfOrders;
        NumberOfRefunds = numberOfRefunds;
    }
    
    /// <summary>
    /// Lets protobuf-net create an empty instance and fill the private setters during
    /// deserialization.
    /// </summary>
    private DraftVoucherBasisInfoQueryResponse()
    {
    }
    
    [ProtoMember(1)]
    public bool HasDraft { get; private set; }
    
    [ProtoMember(2)]
    public int NumberOfOrders { get; private set; }
    
    [ProtoMember(3)]
    public int NumberOfRefunds { get; private set; }
}
