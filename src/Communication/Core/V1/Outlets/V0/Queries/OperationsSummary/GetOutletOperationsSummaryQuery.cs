using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;

/// <summary>
/// Summarises operations for a set of outlets. The primary constructor also initialises the
/// properties below.
/// </summary>
[ProtoContract]
public class GetOutletOperationsSummaryQuery(List<Guid> outletIds, int openCheckMinAgeHours = 0)
{
    /// <summary>
    /// This is a declared limit only. The query itself never checks OutletIds against it.
    /// </summary>
    public const int MaxOutlets = 500;
    public const int DefaultOpenCheckMinAgeHours = 24;

    /// <summary>
    /// The parameterless constructor lets the serializer create the query. It starts with no
    /// outlets and an age of 0.
    /// </summary>
    public GetOutletOperationsSummaryQuery() : this(new List<Guid>())
    {
    }

    [ProtoMember(1)]
    public List<Guid> OutletIds { get; set; } = outletIds ?? [];

    /// <summary>
    /// Minimum age in hours, the oldest open check must have for the outlet to be flagged as having open checks.
    /// </summary>
    [ProtoMember(2)]
    public int OpenCheckMinAgeHours { get; set; } = openCheckMinAgeHours;
}
