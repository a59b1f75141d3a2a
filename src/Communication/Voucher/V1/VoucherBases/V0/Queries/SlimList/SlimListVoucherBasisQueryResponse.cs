/*
 * Response carrying voucher bases in slim form for a slim-list query.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.SlimList
{
    [ProtoContract]
    public class SlimListVoucherBasisQueryResponse
    {
        public SlimListVoucherBasisQueryResponse(List<VoucherBasisSlimModel> voucherBases)
        {
            VoucherBases = voucherBases;
        }
    
        /// <summary>
        /// Protobuf-net omits empty lists, so this initialization makes a zero-item response read
        /// back as an empty list instead of null.
        /// </summary>
        private SlimListVoucherBasisQueryResponse()
        {
            VoucherBases = new List<VoucherBasisSlimModel>();
        }

        [ProtoMember(1)]
        public List<VoucherBasisSlimModel> VoucherBases { get; private set; }
    }
}
