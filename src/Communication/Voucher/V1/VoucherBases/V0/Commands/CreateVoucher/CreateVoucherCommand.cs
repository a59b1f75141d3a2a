/*
 * Request message asking for a voucher created from a voucher basis for an outlet. Both ids are
 * set by the constructor or by protobuf-net and are read-only to callers.
 */
using System;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Communication;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateVoucher
{
    [ProtoContract]
    public class CreateVoucherCommand
    {
        public CreateVoucherCommand(Guid outletId, Guid voucherBasisId)
        {
            OutletId = outletId;
            VoucherBasisId = voucherBasisId;
        }

        /// <summary>
        /// Used only by protobuf-net when reading a message.
        /// </summary>
        private CreateVoucherCommand() 
        {
        }

        [ProtoMember(1)]
        public Guid OutletId { get; private set; }

        [ProtoMember(2)]
        public Guid VoucherBasisId { get; private set; }
    }
}
