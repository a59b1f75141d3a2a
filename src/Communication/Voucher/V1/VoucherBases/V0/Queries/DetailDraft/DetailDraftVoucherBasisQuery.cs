/*
 * Protobuf message carrying one outlet id in field 1; the private constructor lets protobuf-net
 * instantiate it.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailDraft;

[ProtoContract]
public class DetailDraftVoucherBasisQuery(Guid outletId)
{
	private DetailDraftVoucherBasisQuery() : this(Guid.Empty)
	{
	}

	[ProtoMember(1)]
	public Guid OutletId { get; private set; } = outletId;
}
