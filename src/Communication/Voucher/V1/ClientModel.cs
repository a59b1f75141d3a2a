/*
 * Protobuf message describing a client: its id, name, cash-box open count and change sums, plus
 * client and license fields. The private constructor is for deserialisation.
 */
using ProtoBuf;

using proto = Weltetor.Wildcat.Shared.Communication.Voucher.V1;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1
{
    [ProtoContract]
    public class ClientModel
    {
        public ClientModel(Guid id, string name, int cashBoxOpenCount, IReadOnlyCollection<proto.ChangeSumModel> changeSums)
        {
            Id = id;
            Name = name;
            CashBoxOpenCount = cashBoxOpenCount;
            ChangeSums = changeSums;
        }

        private ClientModel() { }

        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public int CashBoxOpenCount { get; set; }

        [ProtoMember(4)]
        public IReadOnlyCollection<proto.ChangeSumModel> ChangeSums { get; set; }

        /// <summary>
        /// The constructor leaves this field and the two license fields below unset, so they keep
        /// their defaults unless they are assigned separately or read from the wire.
        /// </summary>
        [ProtoMember(5)]
        public Guid ClientId { get; set; }

        [ProtoMember(6)]
        public string LicenseLegalName { get; set; }

        [ProtoMember(7)]
        public string LicenseProductionNumber { get; set; }
    }
}
