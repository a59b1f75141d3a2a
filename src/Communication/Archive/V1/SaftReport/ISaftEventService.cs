using Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;
using ProtoBuf.Grpc;
using System.ServiceModel;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport;

/// <summary>
/// The contract name is used on the wire, so renaming the namespace must not change it.
/// </summary>
[ServiceContract(Name = "Weltetor.Wildcat.Communication.Archive.V1.SaftReport.ISaftEventService")]
public interface ISaftEventService
{

    /// <summary>
    /// Gets the list of SAF-T events for a given outlet and date range.
    /// </summary>
    /// <param name="query"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<SaftEventsQueryResponse> GetSaftEvents(SaftEventsQuery query, CallContext context = default);
}
