/*
 * Protobuf message holding a starting amount and a current amount of change. The private
 * constructor is for deserialisation.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class ChangeSumModel
    {
        public ChangeSumModel(Money startingAmount, Money currentAmount)
        {
            StartingAmount = startingAmount;
            CurrentAmount = currentAmount;
        }

        private ChangeSumModel() { }

        [ProtoMember(1)]
        public Money StartingAmount { get; set; }

        [ProtoMember(2)]
        public Money CurrentAmount { get; set; }
    }
}
