using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.LabourCosts;

/// <summary>
/// EVE → Mongo scheduled-labour-cost snapshot. One message per
/// outlet per 15-minute accounting window triggered by
/// <c>WorkerScheduleCreated</c> or
/// <c>WorkerScheduleDeleted</c>.
/// <para>
/// Auto-schedule's response carries an <c>available</c> bit that is
/// only ever <c>true</c> when Forecast (or an equivalent mapping
/// source) has mapped task types onto the outlet — otherwise every
/// shift is returned with a <c>null</c> cost and the aggregated
/// projection is unusable. <c>CurrencyCode</c> and
/// the per-shift <see cref="ScheduledLabourCostShift.Cost"/> are
/// nullable so missing-data never masquerades as zero in downstream
/// aggregation: the Mongo projection must be able to distinguish "no
/// cost" from "cost = 0".
/// </para>
/// </summary>
[ProtoContract]
public sealed class ScheduledLabourCostSnapshot : IMessageQueueDto
{
  [ProtoMember(1)]
  public Guid TenantId { get; set; }

  [ProtoMember(2)]
  public Guid OutletId { get; set; }

  /// <summary>
  /// Proto field numbers 1 to 10 form the wire contract, so renumbering or reusing any of them
  /// breaks decoding of messages already queued.
  /// </summary>
  [ProtoMember(3)]
  public Guid SourceId { get; set; }

  [ProtoMember(4)]
  public DateTime ObservedAt { get; set; }

  /// <summary>
  /// Snapshot lifetime bound, carried alongside ObservedAt so readers can judge staleness without
  /// knowing the producer's policy.
  /// </summary>
  [ProtoMember(5)]
  public DateTime ExpiresAt { get; set; }

  /// <summary>
  /// Inclusive lower bound of the request window to which this snapshot
  /// pertains.
  /// </summary>
  [ProtoMember(6)]
  public DateTime From { get; set; }

  /// <summary>
  /// Exclusive upper bound of the request window.
  /// </summary>
  [ProtoMember(7)]
  public DateTime To { get; set; }

  /// <summary>
  /// Auto-schedule availability bit. True when every shift line in the
  /// window has a cost mapping.
  /// </summary>
  [ProtoMember(8)]
  public bool Available { get; set; }

  /// <summary>
  /// Currency ISO code echoed from Auto-schedule's response (e.g.
  /// "EUR"). Nullable so the projection can distinguish "no currency
  /// declared" from "known currency" and so we can refuse to roll up
  /// mixed currencies on behalf of downstream consumers.
  /// </summary>
  [ProtoMember(9)]
  public string? CurrencyCode { get; set; }

  /// <summary>
  /// IsRequired makes protobuf-net write this field even when it holds its default, and the empty
  /// initialiser means a message decoded without shifts yields an empty list rather than null.
  /// </summary>
  [ProtoMember(10, IsRequired = true)]
  public List<ScheduledLabourCostShift> Shifts { get; set; } = [];

  /// <summary>
  /// Snapshot and shift versions are kept equal at 1.0, because the shift list travels inside this
  /// message.
  /// </summary>
  public Version GetDtoVersion()
  {
    return new Version(1, 0);
  }
}
