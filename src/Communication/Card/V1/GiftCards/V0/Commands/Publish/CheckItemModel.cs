/*
 * One line of a check sent with a gift card publish: an id, the ordered product, the total price
 * and the discount, both including tax, and the item status. The setters are private, so values
 * come from the constructor or from protobuf-net through the private parameterless constructor.
 * Fields 1 to 5 fix the wire order.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;

[ProtoContract]
public class CheckItemModel
{
    public CheckItemModel(Guid id, OrderedProduct product, decimal totalPriceInclTax, decimal discountAmountInclTax,
        CheckItemStatuses status)
    {
        Id = id;
        Product = product;
        TotalPriceInclTax = totalPriceInclTax;
        DiscountAmountInclTax = discountAmountInclTax;
        Status = status;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private CheckItemModel()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public OrderedProduct Product { get; private set; }

    [ProtoMember(3)]
    public decimal TotalPriceInclTax { get; private set; }

    [ProtoMember(4)]
    public decimal DiscountAmountInclTax { get; private set; }

    [ProtoMember(5)]
    public CheckItemStatuses Status { get; private set; }
}
