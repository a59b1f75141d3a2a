/*
 * Query message for one voucher basis, selected by its id and scoped to an outlet. Both values are
 * set at construction and read-only to callers.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Detail
{
    [ProtoContract]
    public class DetailVoucherBasisQuery
    {
        public DetailVoucherBasisQuery(Guid id, Guid outletId)
        {
            Id = id;
            OutletId = outletId;
        }

        private DetailVoucherBasisQuery() { }

        [ProtoMember(1)]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        public Guid OutletId { get; private set; }
    }
}
