using ProtoBuf;
namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.SIE;

/// <summary>
/// Query to sie voucher basis by outlet id and voucher basis id.
/// </summary>
[ProtoContract]
public class SIEVoucherBasisQuery
{
    public SIEVoucherBasisQuery(Guid outletId, Guid voucherBasisId)
    {
        OutletId = outletId;
        VoucherBasisId = voucherBasisId;
    }

    /// <summary>
    /// For protobuf-net, which builds the instance and then sets the private setters.
    /// </summary>
    private SIEVoucherBasisQuery()
    {
    }

    /// <summary>
    /// Field numbers are the wire contract; renumbering breaks peers using the old layout.
    /// </summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid VoucherBasisId { get; private set; }
}

/// <summary>
/// Response class for the <see cref="SIEVoucherBasisQuery"/>
/// </summary>
[ProtoContract]
public class SIEVoucherBasisQueryResponse
{
    /// <summary>
    /// The extension is supplied by the producer instead of being fixed by the query type.
    /// </summary>
    public SIEVoucherBasisQueryResponse(byte[] content, string fileExtension)
    {
        Content = content;
        FileExtension = fileExtension;
    }

    private SIEVoucherBasisQueryResponse()
    {

    }

    [ProtoMember(1)]
    public byte[] Content { get; private set; }

    [ProtoMember(2)]
    public string FileExtension { get; private set; }
}
