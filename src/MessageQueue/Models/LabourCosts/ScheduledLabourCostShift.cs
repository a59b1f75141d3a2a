using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.LabourCosts;

/// <summary>
/// A single shift window enriched with its returned cost.
/// Mirrors the inner <c>shifts[]</c> object of the Auto-schedule
/// <c>GET /api/public/personnel-cost-provisions/availability</c>
/// response (v1: from, to, cost).
/// </summary>
[ProtoContract]
public sealed class ScheduledLabourCostShift : IMessageQueueDto
{
  /// <summary>
  /// Inclusive shift window start (UTC).
  /// </summary>
  [ProtoMember(1)]
  public DateTime From { get; set; }

  /// <summary>
  /// Exclusive shift window end (UTC).
  /// </summary>
  [ProtoMember(2)]
  public DateTime To { get; set; }

  /// <summary>
  /// Shift cost. Per EVE the shift cost can be omitted independently
  /// of the snapshot-level availability bit, so this is nullable. Null
  /// costs carry no numeric contribution to the per-outlet aggregate at
  /// read time.
  /// </summary>
  [ProtoMember(3)]
  public decimal? Cost { get; set; }

  /// <summary>
  /// The contract version is fixed at 1.0 and reflects the v1 field set of From, To and Cost, so
  /// adding or renumbering a proto member should come with a version change.
  /// </summary>
  public Version GetDtoVersion()
  {
    return new Version(1, 0);
  }
}
