/*
 * Defines the fee message sent over the queue: a named amount including tax with a sort position,
 * linked to taxes by id and to per-outlet settings. Fee is the protobuf contract, with tags 1 to
 * 10 and version 1.2. FeeTax and FeeOutletSettings are plain settable classes with parameterless
 * constructors.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Fees;

[ProtoContract]
public class Fee : IMessageQueueDto
{
    /// <summary>
    /// Stores each argument unchanged. The tax and outlet-setting collections are kept as the
    /// references passed, not copied.
    /// </summary>
    public Fee(Guid id,
               Guid tenantId,
               DateTime created,
               DateTime modified,
               string name,
               Money amountInclTax,
               SortPosition position,
               DateTime? deleted,
               IReadOnlyCollection<FeeTax> taxes,
               IReadOnlyCollection<FeeOutletSettings> outletSettings)
    {
        Id = id;
        TenantId = tenantId;
        Created = created;
        Modified = modified;
        Name = name;
        AmountInclTax = amountInclTax;
        Position = position;
        Deleted = deleted;
        Taxes = taxes;
        OutletSettings = outletSettings;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public Guid TenantId { get; set; }

    [ProtoMember(3)]
    public DateTime Created { get; set; }

    [ProtoMember(4)]
    public DateTime Modified { get; set; }

    [ProtoMember(5)]
    public string Name { get; set; }

    /// <summary>
    /// The amount is stored with tax already included, and nothing in this class splits it across
    /// the linked taxes.
    /// </summary>
    [ProtoMember(6)]
    public Money AmountInclTax { get; set; }

    [ProtoMember(7)]
    public SortPosition Position { get; set; }

    [ProtoMember(8)]
    public DateTime? Deleted { get; set; }

    [ProtoMember(9)]
    public IReadOnlyCollection<FeeTax> Taxes { get; set; }

    [ProtoMember(10)]
    public IReadOnlyCollection<FeeOutletSettings> OutletSettings { get; set; }

    public Fee()
    {
    }

    public Version GetDtoVersion() => new(1, 2);
}

public class FeeOutletSettings
{
    /// <summary>
    /// Describes one settings entry for an outlet. AccountId may be null, and Custom1 to Custom5
    /// are free strings that the class stores without any checks.
    /// </summary>
    public FeeOutletSettings(Guid id,
                              Guid outletId,
                              Guid? accountId,
                              VoucherTracking voucherTracking,
                              string custom1,
                              string custom2,
                              string custom3,
                              string custom4,
                              string custom5)
    {
        Id = id;
        OutletId = outletId;
        AccountId = accountId;
        VoucherTracking = voucherTracking;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
    }

    public Guid Id { get; set; }

    public Guid OutletId { get; set; }

    public Guid? AccountId { get; set; }

    public VoucherTracking VoucherTracking { get; set; }

    public string Custom1 { get; set; }

    public string Custom2 { get; set; }

    public string Custom3 { get; set; }

    public string Custom4 { get; set; }

    public string Custom5 { get; set; }

    public FeeOutletSettings()
    {
    }
}

public class FeeTax
{
    /// <summary>
    /// FeeTax has its own Id besides TaxId, so each link is identified separately, and nothing here
    /// stops the same tax id from appearing in two entries.
    /// </summary>
    public FeeTax(Guid id, Guid taxId)
    {
        Id = id;
        TaxId = taxId;
    }

    public Guid Id { get; set; }

    public Guid TaxId { get; set; }

    public FeeTax()
    {
    }
}
