/*
 * Protobuf response wrapping one voucher basis in field 1, with a private default-valued
 * constructor for protobuf-net.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailDraft;

[ProtoContract]
public class DetailDraftVoucherBasisQueryResponse(VoucherBasisModel voucherBasis)
{
	private DetailDraftVoucherBasisQueryResponse() : this(default)
	{
	}

	[ProtoMember(1)]
	public VoucherBasisModel VoucherBasis { get; private set; } = voucherBasis;
}
