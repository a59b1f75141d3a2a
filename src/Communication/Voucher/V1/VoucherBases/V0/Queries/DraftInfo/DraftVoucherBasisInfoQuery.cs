/*
 * Protobuf message carrying a single outlet id, which is set by the public constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DraftInfo;

[ProtoContract]
public class DraftVoucherBasisInfoQuery
{
    public DraftVoucherBasisInfoQuery(Guid outletId)
    {
        OutletId = outletId;
    }
    
    /// <summary>
    /// Lets protobuf-net create an empty instance and fill OutletId through its private setter.
    /// </summary>
    private DraftVoucherBasisInfoQuery()
    {
    }
    
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }
}
