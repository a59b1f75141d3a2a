/*
 * Query message asking for the draft voucher basis of one outlet. Its single id is set by the
 * constructor or by protobuf-net.
 */
using System;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Communication;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Draft
{
    [ProtoContract]
    public class DraftVoucherBasisQuery
    {
        public DraftVoucherBasisQuery(Guid outletId)
        {
            OutletId = outletId;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private DraftVoucherBasisQuery() 
        {
        }

        [ProtoMember(1)]
        public Guid OutletId { get; private set; }
    }
}
