/*
 * Slim voucher line used inside VoucherSlimModel. It holds a numeric account, optional debit and
 * credit amounts, and optional cost-center, project and custom strings. All properties have public
 * setters.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0
{
    [ProtoContract]
    public class VoucherItemSlimModel
    {
        public VoucherItemSlimModel(
            long account,
            decimal? debit,
            decimal? credit,
            string? costCenter,
            string? project,
            string? custom1,
            string? custom2,
            string? custom3,
            string? custom4
        )
        {
            // Values are stored as given; the code does not enforce that exactly one of Debit and
            // Credit is set.
            Account = account;
            Debit = debit;
            Credit = credit;
            CostCenter = costCenter;
            Project = project;
            Custom1 = custom1;
            Custom2 = custom2;
            Custom3 = custom3;
            Custom4 = custom4;
        }

        /// <summary>
        /// Used only by protobuf-net during deserialization.
        /// </summary>
        private VoucherItemSlimModel() 
        {
        }
        
        [ProtoMember(1)]
        public long Account { get; set; }
        
        /// <summary>
        /// Nullable amounts let a message tell absence from zero: null is not written, while 0m is
        /// written and reads back as 0.
        /// </summary>
        [ProtoMember(2)]
        public decimal? Debit { get; set; }
        
        [ProtoMember(3)]
        public decimal? Credit { get; set; }
        
        /// <summary>
        /// The string fields read back as null when not present in the message.
        /// </summary>
        [ProtoMember(4)]
        public string? CostCenter { get; set; }
        
        [ProtoMember(5)]
        public string? Project { get; set; }
        
        [ProtoMember(6)]
        public string? Custom1 { get; set; }
        
        [ProtoMember(7)]
        public string? Custom2 { get; set; }
        
        [ProtoMember(8)]
        public string? Custom3 { get; set; }
        
        [ProtoMember(9)]
        public string? Custom4 { get; set; }
    }
}
