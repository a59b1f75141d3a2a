/*
 * Request message asking for a voucher built from a settlement report for an outlet. It carries
 * only the two identifiers, which are fixed once constructed or deserialized.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher
{
    [ProtoContract]
    public class CreateSettlementReportVoucherCommand
    {
        public CreateSettlementReportVoucherCommand(Guid outletId, Guid settlementReportId)
        {
            OutletId = outletId;
            SettlementReportId = settlementReportId;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private CreateSettlementReportVoucherCommand()
        {
        }

        [ProtoMember(1)]
        public Guid OutletId { get; private set; }

        [ProtoMember(2)]
        public Guid SettlementReportId { get; private set; }
    }
}
