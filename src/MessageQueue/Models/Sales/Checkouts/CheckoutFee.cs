using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;

/// <summary>
/// Contract for one fee on a checkout, holding its amounts both with and without tax.
/// </summary>
[ProtoContract]
public class CheckoutFee : IMessageQueueDto
{
    /// <summary>
    /// JSON binding goes through this constructor, so parameter names have to match the property
    /// names.
    /// </summary>
    [JsonConstructor]
    public CheckoutFee(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid feeId,
        string name,
        decimal amountInclTax,
        decimal amountExclTax,
        List<CheckoutFeeTax> taxes
    )
    {
        Id = id;
        Created = created;
        Modified = modified;
        FeeId = feeId;
        Name = name;
        AmountInclTax = amountInclTax;
        AmountExclTax = amountExclTax;
        Taxes = taxes;
    }
    
    // ReSharper disable once UnusedMember.Local
    private CheckoutFee()
    {
    }

    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public DateTime Created { get; set; }
    [ProtoMember(3)] public DateTime Modified { get; set; }
    [ProtoMember(4)] public Guid FeeId { get; set; }
    [ProtoMember(5)] public string Name { get; set; }
    [ProtoMember(6)] public decimal AmountInclTax { get; set; }
    [ProtoMember(7)] public decimal AmountExclTax { get; set; }
    /// <summary>
    /// The type of this list has no ProtoContract and no ProtoMember numbers, so protobuf-net
    /// cannot read its fields the way it reads the marked contracts.
    /// </summary>
    [ProtoMember(8)] public List<CheckoutFeeTax> Taxes { get; set; }

    /// <summary>
    /// 2.0 Initial version.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(2, 0);
    }
}

/// <summary>
/// Plain JSON type with no protobuf attributes and no parameterless constructor, so JSON creates it
/// only through the marked constructor.
/// </summary>
public class CheckoutFeeTax
{
    [JsonConstructor]
    public CheckoutFeeTax(Guid id, Guid taxId, TaxValue taxValue)
    {
        Id = id;
        TaxId = taxId;
        TaxValue = taxValue;
    }

    public Guid Id { get; set; }
    public Guid TaxId { get; set; }
    public TaxValue TaxValue { get; set; }
}
