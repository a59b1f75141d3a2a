/*
 * Describes one sold line sent with a gift card payment: its totals excluding and including tax,
 * product number and name, quantity, and a VAT reference, as protobuf-net fields 1 to 6.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UseGiftCard;

[ProtoContract]
public class SaleItemModel
{
    public SaleItemModel(
        Money totalPriceExclTax,
        Money totalPriceInclTax,
        string productNumber,
        string productName,
        decimal quantity,
        string vatReferenceNumber)
    {
        TotalPriceExclTax = totalPriceExclTax;
        TotalPriceInclTax = totalPriceInclTax;
        ProductNumber = productNumber;
        ProductName = productName;
        Quantity = quantity;
        VatReferenceNumber = vatReferenceNumber;
    }

    private SaleItemModel()
    {
    }

    [ProtoMember(1)]
    public Money TotalPriceExclTax { get; private set; }

    [ProtoMember(2)]
    public Money TotalPriceInclTax { get; private set; }

    [ProtoMember(3)]
    public string ProductNumber { get; private set; }

    [ProtoMember(4)]
    public string ProductName { get; private set; }

    /// <summary>
    /// Quantity is a decimal, so fractional quantities such as 0.5 can be sent. protobuf-net writes
    /// a decimal in its own nested format, not as a native protobuf scalar.
    /// </summary>
    [ProtoMember(5)]
    public decimal Quantity { get; private set; }

    [ProtoMember(6)]
    public string VatReferenceNumber { get; private set; }
}
