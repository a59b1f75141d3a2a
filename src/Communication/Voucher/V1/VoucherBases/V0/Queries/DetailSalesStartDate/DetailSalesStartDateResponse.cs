/*
 * Response carrying the sales start date of a voucher basis; the date may be absent.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailSalesStartDate
{
    [ProtoContract]
    public class DetailSalesStartDateResponse
    {
        /// <summary>
        /// A null date is not written to the wire and reads back as null, so absence survives the
        /// round trip.
        /// </summary>
        public DetailSalesStartDateResponse(DateTime? salesStartDate)
        {
            SalesStartDate = salesStartDate;
        }

        public DetailSalesStartDateResponse()
        {
        }

        [ProtoMember(1)]
        public DateTime? SalesStartDate { get; private set; }
    }
}
