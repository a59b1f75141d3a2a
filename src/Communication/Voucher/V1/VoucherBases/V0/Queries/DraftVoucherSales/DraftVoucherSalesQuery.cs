/*
 * Query message asking whether a tenant has draft voucher sales. Its one id is set by the
 * constructor or by protobuf-net.
 */
using System;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Communication;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DraftVoucherSales
{
    [ProtoContract]
    public class DraftVoucherSalesQuery
    {
        public DraftVoucherSalesQuery(Guid tenantId)
        {
            TenantId = tenantId;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private DraftVoucherSalesQuery()
        {
        }

        [ProtoMember(1)]
        public Guid TenantId { get; private set; }
    }
}
