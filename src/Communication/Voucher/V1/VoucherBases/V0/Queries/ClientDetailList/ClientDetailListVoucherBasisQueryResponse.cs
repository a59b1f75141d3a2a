/*
 * Response carrying the voucher bases that match a client detail-list query, as a protobuf-net
 * list member.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.ClientDetailList
{
    [ProtoContract]
    public class ClientDetailListVoucherBasisQueryResponse
    {
        public ClientDetailListVoucherBasisQueryResponse(List<VoucherBasisModel> voucherBases)
        {
            VoucherBases = voucherBases;
        }

        /// <summary>
        /// Protobuf-net does not write an empty list, so starting with an empty list makes a
        /// zero-item response arrive as empty rather than null.
        /// </summary>
        private ClientDetailListVoucherBasisQueryResponse()
        {
            VoucherBases = new List<VoucherBasisModel>();
        }

        [ProtoMember(1)]
        public List<VoucherBasisModel> VoucherBases { get; private set; }
    }
}
