/*
 * Queue message for a tax and its per-outlet settings. Tax carries the tenant, rate value,
 * mandatory flag and deletion time, and it nests a list of TaxOutletSettings that protobuf writes
 * as repeated sub-messages under tag 8. Both types have an empty constructor for the serializer
 * and a full constructor that assigns every property. GetDtoVersion reports 1.1.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Taxes;

[ProtoContract]
public class Tax : IMessageQueueDto
{
  public Tax(Guid id, DateTime created, DateTime modified, Guid tenantId, TaxValue value, bool isMandatory, DateTime? deleted, List<TaxOutletSettings> outletSettings)
  {
    Id = id;
    Created = created;
    Modified = modified;
    TenantId = tenantId;
    Value = value;
    IsMandatory = isMandatory;
    Deleted = deleted;
    OutletSettings = outletSettings;
  }

  public Tax()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }

  [ProtoMember(2)]
  public DateTime Created { get; set; }

  [ProtoMember(3)]
  public DateTime Modified { get; set; }

  [ProtoMember(4)]
  public Guid TenantId { get; set; }

  /// <summary>
  /// Starts as a TaxValue built from 0m, so an empty-constructed Tax holds that value instead of
  /// null until one is read or assigned.
  /// </summary>
  [ProtoMember(5)]
  public TaxValue Value { get; set; } = new(0m);

  [ProtoMember(6)]
  public bool IsMandatory { get; set; }

  [ProtoMember(7)]
  public DateTime? Deleted { get; set; }

  /// <summary>
  /// Starts as an empty list, so a tax sent with no outlet settings reads back as an empty list
  /// rather than null.
  /// </summary>
  [ProtoMember(8)]
  public List<TaxOutletSettings> OutletSettings { get; set; } = new();

  public Version GetDtoVersion() => new(1, 1);
}

[ProtoContract]
public class TaxOutletSettings
{
  /// <summary>
  /// Every value after outletId may be null. The five Custom slots are optional strings carried
  /// under tags 5 to 9.
  /// </summary>
  public TaxOutletSettings(Guid id, Guid outletId, Guid? accountId, VoucherTracking? voucherTracking, string? custom1, string? custom2, string? custom3, string? custom4, string? custom5)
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

  public TaxOutletSettings()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }
  [ProtoMember(2)]
  public Guid OutletId { get; set; }
  [ProtoMember(3)]
  public Guid? AccountId { get; set; }
  [ProtoMember(4)]
  public VoucherTracking? VoucherTracking { get; set; }
  [ProtoMember(5)]
  public string? Custom1 { get; set; }
  [ProtoMember(6)]
  public string? Custom2 { get; set; }
  [ProtoMember(7)]
  public string? Custom3 { get; set; }
  [ProtoMember(8)]
  public string? Custom4 { get; set; }
  [ProtoMember(9)]
  public string? Custom5 { get; set; }
}
