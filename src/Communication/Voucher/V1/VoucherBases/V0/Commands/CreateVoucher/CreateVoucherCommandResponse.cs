using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateVoucher
{
    /// <summary>
    /// Returns the voucher created from CreateVoucherCommand.
    /// </summary>
    [ProtoContract]
    public class CreateVoucherCommandResponse
    {
        public CreateVoucherCommandResponse(VoucherDetailModel voucher)
        {
            Voucher = voucher;
        }

        private CreateVoucherCommandResponse() {}

        /// <summary>
        /// Get-only property; the constructor sets it, and protobuf-net fills its backing field on
        /// deserialization.
        /// </summary>
        [ProtoMember(1)]
        public VoucherDetailModel Voucher { get; }
    }
}
