using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0;
// we do not want to deserialize it in json, because protobuf deserialized whole received object
[ProtoContract]
public class VoucherBasisSlimModel
{
    /// <summary>
    /// A lightweight summary that holds only the id and voucher number.
    /// </summary>
    public VoucherBasisSlimModel(Guid id, string voucherNo)
    {
        Id = id;
        VoucherNo = voucherNo;
    }
    /// <summary>
    /// Protobuf-net needs this constructor to fill the private setters.
    /// </summary>
    private VoucherBasisSlimModel(){}

    [ProtoMember(1)] public Guid Id { get; private set; }

    [ProtoMember(2)] public string VoucherNo { get; private set; }
}
