/*
 * One day's count bucket with a total and separate live and test counts; the public parameterless
 * constructor lets protobuf-net and callers build it empty.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;

[ProtoContract]
public class DailyCountModel
{
    public DailyCountModel()
    {
    }

    public DailyCountModel(DateTime day, int total, int live, int test)
    {
        Day = day;
        Total = total;
        Live = live;
        Test = test;
    }

    [ProtoMember(1)]
    public DateTime Day { get; set; }

    [ProtoMember(2)]
    public int Total { get; set; }

    [ProtoMember(3)]
    public int Live { get; set; }

    [ProtoMember(4)]
    public int Test { get; set; }
}
