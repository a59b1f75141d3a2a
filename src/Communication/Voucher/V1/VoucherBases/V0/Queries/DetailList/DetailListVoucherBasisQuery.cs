/*
 * Query message for an outlet's voucher bases between two published dates. Unlike the client
 * detail-list query, its properties have public setters, so a caller can change them after
 * construction.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailList
{
    [ProtoContract]
    public class DetailListVoucherBasisQuery
    {
        public DetailListVoucherBasisQuery(Guid outletId, DateTime publishedStartDate, DateTime publishedEndDate)
        {
            OutletId = outletId;
            PublishedStartDate = publishedStartDate;
            PublishedEndDate = publishedEndDate;
        }

        private DetailListVoucherBasisQuery() { }

        /// <summary>
        /// The start/end order of the dates is not checked here.
        /// </summary>
        [ProtoMember(1)]
        public Guid OutletId { get; set; }

        [ProtoMember(2)]
        public DateTime PublishedStartDate { get; set; }

        [ProtoMember(3)]
        public DateTime PublishedEndDate { get; set; }
    }
}
