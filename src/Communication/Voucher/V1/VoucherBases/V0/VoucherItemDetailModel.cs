/*
 * Protobuf-net representation of one voucher line: identity and timestamps, the target account,
 * debit and credit amounts, tracking data and four custom strings. All values are fixed once
 * constructed or deserialized. Debit and Credit are non-nullable decimals, so an unused side is
 * carried as 0 rather than as absent. Nothing here checks whether both are non-zero.
 */
using System;
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0
{
    [ProtoContract]
    public class VoucherItemDetailModel
    {
        public VoucherItemDetailModel(
            Guid id,
            DateTime created,
            DateTime modified,
            Guid accountId,
            decimal debit,
            decimal credit,
            VoucherTracking tracking,
            string custom1,
            string custom2,
            string custom3,
            string custom4
        )
        {
            Id = id;
            Created = created;
            Modified = modified;
            AccountId = accountId;
            Debit = debit;
            Credit = credit;
            Tracking = tracking;
            Custom1 = custom1;
            Custom2 = custom2;
            Custom3 = custom3;
            Custom4 = custom4;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private VoucherItemDetailModel()
        {
        }

        /// <summary>
        /// Members are keyed on the wire by these numbers; renumbering breaks existing peers.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        public DateTime Created { get; private set; }

        [ProtoMember(3)]
        public DateTime Modified { get; private set; }

        [ProtoMember(4)]
        public Guid AccountId { get; private set; }

        [ProtoMember(5)]
        public decimal Debit { get; private set; }

        [ProtoMember(6)]
        public decimal Credit { get; private set; }

        [ProtoMember(7)]
        public VoucherTracking Tracking { get; private set; }

        [ProtoMember(8)]
        public string Custom1 { get; private set; }

        [ProtoMember(9)]
        public string Custom2 { get; private set; }

        [ProtoMember(10)]
        public string Custom3 { get; private set; }

        [ProtoMember(11)]
        public string Custom4 { get; private set; }
    }
}
