/*
 * Response answering whether draft voucher sales exist.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DraftVoucherSales
{
    [ProtoContract]
    public class DraftVoucherSalesQueryResponse
    {
        public DraftVoucherSalesQueryResponse(bool hasDraftSales)
        {
            HasDraftSales = hasDraftSales;
        }

        /// <summary>
        /// With no field 1 in the message, HasDraftSales keeps its default of false.
        /// </summary>
        private DraftVoucherSalesQueryResponse()
        {
        }

        [ProtoMember(1)]
        public bool HasDraftSales { get; private set; }
    }
}
