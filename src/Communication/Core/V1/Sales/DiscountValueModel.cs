/*
 * Pairs a nullable discount amount with a nullable DiscountTypes value; either can be absent, and
 * protobuf-net writes no field for a null member.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class DiscountValueModel
{
    public DiscountValueModel(
        decimal? value,
        DiscountTypes? type)
    {
        Value = value;
        Type = type;
    }

    private DiscountValueModel() { }

    [ProtoMember(1)]
    public decimal? Value { get; set; }

    [ProtoMember(2)]
    public DiscountTypes? Type { get; set; }
}
