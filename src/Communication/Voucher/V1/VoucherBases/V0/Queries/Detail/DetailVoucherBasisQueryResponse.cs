/*
 * Response wrapping a single voucher basis returned by the detail query.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Detail
{
    [ProtoContract]
    public class DetailVoucherBasisQueryResponse
    {
        public DetailVoucherBasisQueryResponse(VoucherBasisModel voucherBasis)
        {
            VoucherBasis = voucherBasis;
        }

        /// <summary>
        /// VoucherBasis stays null unless the incoming message contains field 1.
        /// </summary>
        private DetailVoucherBasisQueryResponse()
        {
        }

        [ProtoMember(1)]
        public VoucherBasisModel VoucherBasis { get; private set; }
    }
}
