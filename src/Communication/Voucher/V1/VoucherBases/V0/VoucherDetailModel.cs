/*
 * Full protobuf-net representation of a voucher returned when a voucher is created. It carries the
 * voucher's identity and timestamps, its outlet, its texts and number, and an optional link to a
 * basis. It also holds tracking data, four custom strings, optional deletion and publication
 * dates, and its line items as VoucherItemDetailModel entries. All values are fixed once the
 * object is constructed or deserialized.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0
{
    [ProtoContract]
    public class VoucherDetailModel
    {
        public VoucherDetailModel(
            Guid id,
            DateTime created,
            DateTime modified,
            Guid outletId,
            string title,
            string description,
            string voucherNo, 
            Guid? basisId,
            BasisTypes? basisType,
            VoucherTracking tracking,
            string custom1,
            string custom2,
            string custom3,
            string custom4,
            DateTime? deleted,
            DateTime? publishedDate,
            List<VoucherItemDetailModel> voucherItems
        )
        {
            Id = id;
            Created = created;
            Modified = modified;
            OutletId = outletId;
            Title = title;
            Description = description;
            VoucherNo = voucherNo;
            BasisId = basisId;
            BasisType = basisType;
            Tracking = tracking;
            Custom1 = custom1;
            Custom2 = custom2;
            Custom3 = custom3;
            Custom4 = custom4;
            Deleted = deleted;
            PublishedDate = publishedDate;
            VoucherItems = voucherItems;
        }

        /// <summary>
        /// The item list starts empty so that a voucher sent with no items deserializes to an empty
        /// list rather than null.
        /// </summary>
        private VoucherDetailModel()
        {
            VoucherItems = new List<VoucherItemDetailModel>();
        }

        /// <summary>
        /// Field numbers 1 to 17 follow the constructor's parameter order; renumbering breaks
        /// existing peers.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        public DateTime Created { get; private set; }

        [ProtoMember(3)]
        public DateTime Modified { get; private set; }

        [ProtoMember(4)]
        public Guid OutletId { get; private set; }

        [ProtoMember(5)]
        public string Title { get; private set; }

        [ProtoMember(6)]
        public string Description { get; private set; }

        [ProtoMember(7)]
        public string VoucherNo { get; private set; }

        /// <summary>
        /// BasisId and BasisType are both nullable and set independently, so one may be present
        /// without the other.
        /// </summary>
        [ProtoMember(8)]
        public Guid? BasisId { get; private set; }

        [ProtoMember(9)]
        public BasisTypes? BasisType { get; private set; }

        [ProtoMember(10)]
        public VoucherTracking Tracking { get; private set; }

        [ProtoMember(11)]
        public string Custom1 { get; private set; }

        [ProtoMember(12)]
        public string Custom2 { get; private set; }

        [ProtoMember(13)]
        public string Custom3 { get; private set; }

        [ProtoMember(14)]
        public string Custom4 { get; private set; }

        /// <summary>
        /// Deleted and PublishedDate are null when unset, and a null value is not written to the
        /// wire.
        /// </summary>
        [ProtoMember(15)]
        public DateTime? Deleted { get; private set; }

        [ProtoMember(16)]
        public DateTime? PublishedDate { get; private set; }

        /// <summary>
        /// The constructor stores the caller's list reference as given, including null.
        /// </summary>
        [ProtoMember(17)]
        public List<VoucherItemDetailModel> VoucherItems { get; private set; }
    }
}
