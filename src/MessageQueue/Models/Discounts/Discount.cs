/*
 * Defines the discount message sent over the queue and the records it lists: the products and
 * product groups it applies to with their own values, the outlets it is limited to, and the
 * customers with their use counts. Only Discount is a protobuf contract, with tags 1 to 19. The
 * four item classes are plain classes with public setters and parameterless constructors and carry
 * no protobuf attributes. Discount reports itself as version 2.0.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Discounts;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Discounts;

[ProtoContract]
public class Discount : IMessageQueueDto
{
    /// <summary>
    /// Stores each argument as is. The four collections are kept as the references passed, so if a
    /// caller later changes the underlying list, this discount sees the change too.
    /// </summary>
    public Discount(Guid id,
                    DateTime created,
                    DateTime modified,
                    Guid tenantId,
                    string name,
                    string code,
                    bool allowMultipleUses,
                    DiscountTypes type,
                    OrderFormats orderFormats,
                    TPeriod validPeriod,
                    DayOfWeekTypes validDayOfWeek,
                    TTimePeriod validTimePeriod,
                    decimal? allValue,
                    DiscountAvailabilities availabilities,
                    IReadOnlyCollection<DiscountProduct> products,
                    IReadOnlyCollection<DiscountProductGroup> productGroups,
                    IReadOnlyCollection<DiscountOutlet> outlets,
                    IReadOnlyCollection<DiscountCustomer> customers,
                    DateTime? deleted)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        Code = code;
        AllowMultipleUses = allowMultipleUses;
        Type = type;
        OrderFormats = orderFormats;
        ValidPeriod = validPeriod;
        ValidDayOfWeek = validDayOfWeek;
        ValidTimePeriod = validTimePeriod;
        AllValue = allValue;
        Availabilities = availabilities;
        Products = products;
        ProductGroups = productGroups;
        Outlets = outlets;
        Customers = customers;
        Deleted = deleted;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public Guid TenantId { get; set; }

    [ProtoMember(5)]
    public string Name { get; set; }

    [ProtoMember(6)]
    public string Code { get; set; }

    [ProtoMember(7)]
    public bool AllowMultipleUses { get; set; }

    [ProtoMember(8)]
    public DiscountTypes Type { get; set; }

    [ProtoMember(9)]
    public OrderFormats OrderFormats { get; set; }

    [ProtoMember(10)]
    public TPeriod ValidPeriod { get; set; }

    [ProtoMember(11)]
    public DayOfWeekTypes ValidDayOfWeek { get; set; }

    [ProtoMember(12)]
    public TTimePeriod ValidTimePeriod { get; set; }

    /// <summary>
    /// Belopp - värde på exemplevis alla produkter och produktgrupper
    /// </summary>
    [ProtoMember(13)]
    public decimal? AllValue { get; set; }

    [ProtoMember(14)]
    public DiscountAvailabilities Availabilities { get; set; }

    /// <summary>
    /// The collections are typed as read-only, so consumers cannot add items through these
    /// properties. Replacing a whole collection through its setter is still possible.
    /// </summary>
    [ProtoMember(15)]
    public IReadOnlyCollection<DiscountProduct> Products { get; set; }

    [ProtoMember(16)]
    public IReadOnlyCollection<DiscountProductGroup> ProductGroups { get; set; }

    [ProtoMember(17)]
    public IReadOnlyCollection<DiscountOutlet> Outlets { get; set; }

    [ProtoMember(18)]
    public IReadOnlyCollection<DiscountCustomer> Customers { get; set; }

    [ProtoMember(19)]
    public DateTime? Deleted { get; set; }

    public Discount()
    {
    }

    /// <summary>
    /// Returns version 2.0 for every instance. The number is a constant and is not read from data.
    /// </summary>
    public Version GetDtoVersion() => new(2, 0);
}

public class DiscountCustomer
{
    /// <summary>
    /// Pairs a customer with a use count. The class stores the values as given and checks the count
    /// neither against AllowMultipleUses nor for negative values.
    /// </summary>
    public DiscountCustomer(Guid customerId, int timesUsed)
    {
        CustomerId = customerId;
        TimesUsed = timesUsed;
    }

    public Guid CustomerId { get; set; }

    /// <summary>
    /// Hur många gånger har kunden använt sin rabattkod?
    /// </summary>
    public int TimesUsed { get; set; }

    public DiscountCustomer()
    {
    }
}

public class DiscountOutlet
{
    public DiscountOutlet(Guid outletId)
    {
        OutletId = outletId;
    }

    public Guid OutletId { get; set; }

    public DiscountOutlet()
    {
    }
}

public class DiscountProduct
{
    /// <summary>
    /// Holds only an id and a value, so the product itself is referenced only by ProductId and not
    /// embedded.
    /// </summary>
    public DiscountProduct(Guid productId, decimal value)
    {
        ProductId = productId;
        Value = value;
    }

    public Guid ProductId { get; set; }

    /// <summary>
    /// Rabattvärde som används valt rabatttyps (Belopp, procent etc.). Om AllValue på rabatten har värde, använd då den.
    /// </summary>
    public decimal Value { get; set; }

    public DiscountProduct()
    {
    }
}

public class DiscountProductGroup
{
    /// <summary>
    /// Has the same shape as DiscountProduct but is keyed by product group. Both Value properties
    /// are non-nullable decimals, so an unset value reads as 0 rather than as missing.
    /// </summary>
    public DiscountProductGroup(Guid productGroupId, decimal value)
    {
        ProductGroupId = productGroupId;
        Value = value;
    }

    public Guid ProductGroupId { get; set; }

    /// <summary>
    /// Rabattvärde som används valt rabatttyps (Belopp, procent etc.). Om AllValue på rabatten har värde, använd då den.
    /// </summary>
    public decimal Value { get; set; }

    public DiscountProductGroup()
    {
    }
}
