/*
 * Carries a voucher made of debit and credit lines over the message queue. The protobuf-net root
 * holds a title, a description, an optional link to a basis by id and BasisTypes, tracking data,
 * five free custom strings, an optional deletion time and a list of VoucherItem lines. Each
 * VoucherItem names an account and holds a decimal debit and credit, with its own tracking and
 * custom strings. Constructors copy arguments into properties, the empty ones serve serializers,
 * and GetDtoVersion returns 1.2.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Vouchers
{
    [ProtoContract]
    public class Voucher : IMessageQueueDto
    {
        /// <summary>
        /// Positional callers pass custom5 right after custom4, even though Custom5 is declared
        /// last with tag 16. The voucherItems list reference is stored as passed.
        /// </summary>
        public Voucher(Guid id, DateTime created, DateTime modified, Guid outletId, string title, string description, Guid? basisId, Shared.Enums.BasisTypes? basisType, VoucherTracking tracking, string custom1, string custom2, string custom3, string custom4, string custom5, DateTime? deleted, List<VoucherItem> voucherItems)
        {
            Id = id;
            Created = created;
            Modified = modified;
            OutletId = outletId;
            Title = title;
            Description = description;
            BasisId = basisId;
            BasisType = basisType;
            Tracking = tracking;
            Custom1 = custom1;
            Custom2 = custom2;
            Custom3 = custom3;
            Custom4 = custom4;
            Custom5 = custom5;
            Deleted = deleted;
            VoucherItems = voucherItems;
        }

        public Voucher() { }

        [ProtoMember(1)]
        public Guid Id { get; set; }
        [ProtoMember(2)]
        public DateTime Created { get; set; }
        [ProtoMember(3)]
        public DateTime Modified { get; set; }
        [ProtoMember(4)]
        public Guid OutletId { get; set; }
        [ProtoMember(5)]
        public string Title { get; set; }
        [ProtoMember(6)]
        public string Description { get; set; }
        /// <summary>
        /// BasisId and BasisType are both nullable, so a voucher can exist without a basis. Nothing
        /// here requires the two to be set together.
        /// </summary>
        [ProtoMember(7)]
        public Guid? BasisId { get; set; }
        [ProtoMember(8)]
        public Shared.Enums.BasisTypes? BasisType { get; set; }
        [ProtoMember(9)]
        public VoucherTracking Tracking { get; set; }
        [ProtoMember(10)]
        public string Custom1 { get; set; }
        [ProtoMember(11)]
        public string Custom2 { get; set; }
        [ProtoMember(12)]
        public string Custom3 { get; set; }
        [ProtoMember(13)]
        public string Custom4 { get; set; }
        [ProtoMember(14)]
        public DateTime? Deleted { get; set; }
        [ProtoMember(15)]
        public List<VoucherItem> VoucherItems { get; set; }
        /// <summary>
        /// Custom5 takes tag 16, after Deleted and VoucherItems, while Custom1 to Custom4 use 10 to
        /// 13. Tag numbers decide the encoding, not names or source order, so these must stay as
        /// they are.
        /// </summary>
        [ProtoMember(16)]
        public string Custom5 { get; set; }

        public Version GetDtoVersion()
        {
            return new Version(1, 2);
        }
    }

    /// <summary>
    /// Voucher line without protobuf attributes of its own. Debit and Credit are separate decimals,
    /// so a line of 100 debit and 0 credit is told apart from 0 debit and 100 credit by which field
    /// holds the value; nothing here checks signs or that only one is set.
    /// </summary>
    public class VoucherItem
    {
        public VoucherItem(Guid id, DateTime created, DateTime modified, Guid accountId, decimal debit, decimal credit, VoucherTracking tracking, string custom1, string custom2, string custom3, string custom4, string custom5)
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
            Custom5 = custom5;
        }

        public VoucherItem() { }

        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid AccountId { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public VoucherTracking Tracking { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom4 { get; set; }
        public string Custom5 { get; set; }
    }
}
