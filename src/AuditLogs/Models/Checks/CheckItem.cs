/*
 * Holds one line item of a check: product, quantity and unit quantity, unit, total price including
 * tax, course placement and modifications, plus an optional tax breakdown, unit price, discount
 * and time added. It is built once, either through the public constructor (from code or JSON) or
 * by protobuf-net through the private one. Properties are never reassigned after construction,
 * though the lists themselves stay mutable. Unlike Check, it has no version method.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.ValueObjects.Sales;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

[ProtoContract]
public class CheckItem : IAuditLogDto
{
    /// <summary>
    /// The last five parameters default to null. Callers that omit them, and JSON that lacks those
    /// fields, get null for taxes, unit price, discount, discount amount and time added.
    /// </summary>
    [JsonConstructor]
    public CheckItem(
        Guid id,
        OrderedProduct product,
        Quantity quantity,
        Quantity unitQuantity,
        Unit unit,
        Money totalPriceInclTax,
        string courseName,
        int coursePosition,
        List<ProductModification> modifications,
        List<MoneyWithTaxRate>? taxes = null,
        Money? pricePerUnit = null,
        Discount? discount = null,
        Money? discountAmount = null,
        DateTime? addedAt = null)
    {
        Id = id;
        Product = product;
        Quantity = quantity;
        UnitQuantity = unitQuantity;
        Unit = unit;
        TotalPriceInclTax = totalPriceInclTax;
        CourseName = courseName;
        CoursePosition = coursePosition;
        Modifications = modifications;
        Taxes = taxes;
        PricePerUnit = pricePerUnit;
        Discount = discount;
        DiscountAmount = discountAmount;
        AddedAt = addedAt;
    }

    // ProtoBuf requires a constructor
    private CheckItem()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public OrderedProduct Product { get; private set; }

    [ProtoMember(3)]
    public Quantity Quantity { get; private set; }

    [ProtoMember(4)]
    public Quantity UnitQuantity { get; private set; }

    [ProtoMember(5)]
    public Unit Unit { get; private set; }

    [ProtoMember(6)]
    public Money TotalPriceInclTax { get; private set; }

    [ProtoMember(7)]
    public string CourseName { get; private set; }

    [ProtoMember(8)]
    public int CoursePosition { get; private set; }

    /// <summary>
    /// As with Check.Items, protobuf-net writes an empty modification list as nothing, and it comes
    /// back as null rather than empty.
    /// </summary>
    [ProtoMember(9)]
    public List<ProductModification> Modifications { get; private set; }

    [ProtoMember(10)]
    public List<MoneyWithTaxRate>? Taxes { get; private set; }

    [ProtoMember(11)]
    public Money? PricePerUnit { get; private set; }

    [ProtoMember(12)]
    public Discount? Discount { get; private set; }

    [ProtoMember(13)]
    public Money? DiscountAmount { get; private set; }

    [ProtoMember(14)]
    public DateTime? AddedAt { get; private set; }
}
