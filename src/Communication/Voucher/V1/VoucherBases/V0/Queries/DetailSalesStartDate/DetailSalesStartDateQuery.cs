/*
 * Query message asking for the sales start date of a voucher basis within an outlet. Its
 * parameterless constructor is public, so a caller can also build an empty instance.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailSalesStartDate
{
    [ProtoContract]
    public class DetailSalesStartDateQuery
    {
        public DetailSalesStartDateQuery(Guid voucherBasisId, Guid outletId)
        {
            VoucherBasisId = voucherBasisId;
            OutletId = outletId;
        }

        /// <summary>
        /// Leaves both ids at Guid.Empty until protobuf-net fills them.
        /// </summary>
        public DetailSalesStartDateQuery()
        {}

        [ProtoMember(1)]
        public Guid VoucherBasisId { get; private set; }

        [ProtoMember(2)]
        public Guid OutletId { get; private set; }
    }
}
