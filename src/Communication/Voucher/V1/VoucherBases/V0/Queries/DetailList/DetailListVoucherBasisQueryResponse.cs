/*
 * Response holding the voucher bases found by the detail-list query.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailList
{
    [ProtoContract]
    public class DetailListVoucherBasisQueryResponse
    {
        public DetailListVoucherBasisQueryResponse(List<VoucherBasisModel> voucherBases)
        {
            VoucherBases = voucherBases;
        }

        /// <summary>
        /// The list is not initialized here, so a response sent with zero items deserializes with
        /// VoucherBases set to null.
        /// </summary>
        private DetailListVoucherBasisQueryResponse()
        {
        }

        [ProtoMember(1)]
        public List<VoucherBasisModel> VoucherBases { get; set; }
    }
}
