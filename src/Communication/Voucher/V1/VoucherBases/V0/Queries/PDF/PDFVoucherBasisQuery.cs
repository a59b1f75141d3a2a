/*
 * Defines a protobuf-serialized request and its reply. The query carries an outlet id, a voucher
 * basis id, a part type and a sale type as members 1 to 4. The response carries raw file bytes
 * plus a file extension. Both are fixed after construction, while private parameterless
 * constructors and private setters leave room for the serializer to build them.
 */
using Weltetor.Wildcat.Shared.Enums;

using ProtoBuf;
namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.PDF;

/// <summary>
/// Query to pdf voucher basis by outlet id and voucher basis id.
/// </summary>
[ProtoContract]
public class PDFVoucherBasisQuery
{
    public PDFVoucherBasisQuery(Guid outletId, Guid voucherBasisId, VoucherBasisPartTypes partType, VoucherBasisSaleType saleType)
    {
        OutletId = outletId;
        VoucherBasisId = voucherBasisId;
        PartType = partType;
        SaleType = saleType;
    }

    private PDFVoucherBasisQuery()
    {
    }

    /// <summary>
    /// Member numbers are the wire identity, so renumbering breaks peers that already use them.
    /// </summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid VoucherBasisId { get; private set; }

    [ProtoMember(3)]
    public VoucherBasisPartTypes PartType { get; private set; }

    [ProtoMember(4)]
    public VoucherBasisSaleType SaleType { get; private set; }
}

/// <summary>
/// Response class for the <see cref="PDFVoucherBasisQuery"/>
/// </summary>
[ProtoContract]
public class PDFVoucherBasisQueryResponse
{
    public PDFVoucherBasisQueryResponse(byte[] content, string fileExtension)
    {
        Content = content;
        FileExtension = fileExtension;
    }

    private PDFVoucherBasisQueryResponse()
    {

    }

    [ProtoMember(1)]
    public byte[] Content { get; private set; }

    [ProtoMember(2)]
    public string FileExtension { get; private set; }
}
