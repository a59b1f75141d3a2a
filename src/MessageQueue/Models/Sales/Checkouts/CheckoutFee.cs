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
    /// The taxes that make up the difference between the amounts with and without tax.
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
/// Contract for one tax on a checkout fee. JSON creates it only through the marked constructor.
/// </summary>
[ProtoContract]
public class CheckoutFeeTax
{
    [JsonConstructor]
    public CheckoutFeeTax(Guid id, Guid taxId, TaxValue taxValue)
    {
        Id = id;
        TaxId = taxId;
        TaxValue = taxValue;
    }

    // ReSharper disable once UnusedMember.Local
    private CheckoutFeeTax()
    {
    }

    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public Guid TaxId { get; set; }
    [ProtoMember(3)] public TaxValue TaxValue { get; set; }
}
