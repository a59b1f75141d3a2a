/*
 * Names a discount on a sale; both Id and Name may be null and stay writable after construction.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class DiscountModel
{
    public DiscountModel(
        Guid? id,
        string name)
    {
        Id = id;
        Name = name;
    }

    private DiscountModel() { }

    [ProtoMember(1)]
    public Guid? Id { get; set; }

    [ProtoMember(2)]
    public string Name { get; set; }
}
