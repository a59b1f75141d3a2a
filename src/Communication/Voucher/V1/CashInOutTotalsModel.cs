/*
 * Protobuf message carrying the cash-out, cash-in and receipt totals for one outlet and tenant
 * user. The public constructor sets all five fields, and the private one serves the serializer on
 * deserialisation.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

using proto = Weltetor.Wildcat.Shared.Communication.Voucher.V1;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class CashInOutTotalsModel
    {
        public CashInOutTotalsModel(Guid outletId, Guid tenantUserId, Money totalOut, Money totalIn, Money totalReceipt)
        {
            OutletId = outletId;
            TenantUserId = tenantUserId;
            TotalOut = totalOut;
            TotalIn = totalIn;
            TotalReceipt = totalReceipt;
        }

        private CashInOutTotalsModel() { }

        [ProtoMember(1)]
        public Guid OutletId { get; set; }

        [ProtoMember(2)]
        public Guid TenantUserId { get; set; }

        /// <summary>
        /// No member in this class uses field number 3; the wire numbers here are 1, 2, 4, 5 and 6.
        /// </summary>
        [ProtoMember(4)]
        public Money TotalOut { get; set; }

        [ProtoMember(5)]
        public Money TotalIn { get; set; }

        [ProtoMember(6)]
        public Money TotalReceipt { get; set; }
    }
}
