/*
 * Protobuf message holding three Money totals: gross, refund and net. The constructor sets all
 * three, and the private constructor is for deserialisation.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

using proto = Weltetor.Wildcat.Shared.Communication.Voucher.V1;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class GrandTotalModel
    {
        public GrandTotalModel(Money grossAmount, Money refundAmount, Money netAmount)
        {
            GrossAmount = grossAmount;
            RefundAmount = refundAmount;
            NetAmount = netAmount;
        }

        private GrandTotalModel() { }

        [ProtoMember(1)]
        public Money GrossAmount { get; set; }

        [ProtoMember(2)]
        public Money RefundAmount { get; set; }

        [ProtoMember(3)]
        public Money NetAmount { get; set; }
    }
}
