/*
 * Query message for the voucher bases of one outlet within a published-date range. The code does
 * not check the order of the two dates, and it does not say whether the ends are inclusive.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.ClientDetailList
{
    [ProtoContract]
    public class ClientDetailListVoucherBasisQuery
    {
        public ClientDetailListVoucherBasisQuery(Guid outletId,DateTime publishedStartDate, DateTime publishedEndDate)
        {
            OutletId = outletId;
            PublishedStartDate = publishedStartDate;
            PublishedEndDate = publishedEndDate;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private ClientDetailListVoucherBasisQuery() { }

        [ProtoMember(1)]
        public Guid OutletId { get; private set; }

        [ProtoMember(2)]
        public DateTime PublishedStartDate { get; private set; }

        [ProtoMember(3)]
        public DateTime PublishedEndDate { get; private set; }
    }
}
