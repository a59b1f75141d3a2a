using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher
{
    /// <summary>
    /// Returns the compact voucher created for the settlement report.
    /// </summary>
    [ProtoContract]
    public class CreateSettlementReportVoucherCommandResponse
    {
        public CreateSettlementReportVoucherCommandResponse(VoucherSlimModel voucher)
        {
            Voucher = voucher;
        }

        private CreateSettlementReportVoucherCommandResponse() {}

        /// <summary>
        /// Get-only, as in CreateVoucherCommandResponse; protobuf-net fills it through its backing
        /// field.
        /// </summary>
        [ProtoMember(1)]
        public VoucherSlimModel Voucher { get; }
    }
}
