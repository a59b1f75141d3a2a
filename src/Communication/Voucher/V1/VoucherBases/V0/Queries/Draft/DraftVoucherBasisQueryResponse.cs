/*
 * Response wrapping the draft voucher basis in its slim form.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Draft
{
    [ProtoContract]
    public class DraftVoucherBasisQueryResponse
    {
        public DraftVoucherBasisQueryResponse(VoucherBasisSlimModel voucherBasis)
        {
            VoucherBasis = voucherBasis;
        }

        /// <summary>
        /// VoucherBasis remains null when the message carries no field 1.
        /// </summary>
        private DraftVoucherBasisQueryResponse()
        {
        }

        [ProtoMember(1)]
        public VoucherBasisSlimModel VoucherBasis { get; private set; }
    }
}
