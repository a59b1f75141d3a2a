/*
 * Aggregate counts for one kind of entity, split by live/test and enabled/disabled, plus a per-day
 * creation series.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;

[ProtoContract]
public class EntityCountsModel
{
    public EntityCountsModel()
    {
        // Starts the series empty so a message with no days deserializes to an empty list rather
        // than null.
        CreatedPerDay = new List<DailyCountModel>();
    }

    [ProtoMember(1)]
    public int Total { get; set; }

    [ProtoMember(2)]
    public int Live { get; set; }

    [ProtoMember(3)]
    public int Test { get; set; }

    [ProtoMember(4)]
    public int Enabled { get; set; }

    [ProtoMember(5)]
    public int Disabled { get; set; }

    [ProtoMember(6)]
    public int LiveEnabled { get; set; }

    [ProtoMember(7)]
    public int TestEnabled { get; set; }

    [ProtoMember(8)]
    public List<DailyCountModel> CreatedPerDay { get; set; }
}
