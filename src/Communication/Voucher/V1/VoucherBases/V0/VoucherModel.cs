/*
 * Protobuf-net message carrying only a voucher id, settable after construction.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0
{
    [ProtoContract]
    public class VoucherModel
    {
        public VoucherModel(Guid voucherId)
        {
            VoucherId = voucherId;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private VoucherModel() 
        {
        }

        [ProtoMember(1)]
        public Guid VoucherId { get; set; }
    }
}
