/*
 * Requests integration errors since a point in time; the parameterless constructor leaves Since at
 * DateTime.MinValue.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;

[ProtoContract]
public class ListIntegrationErrorsQuery
{
    public ListIntegrationErrorsQuery()
    {
    }

    public ListIntegrationErrorsQuery(DateTime since)
    {
        Since = since;
    }

    [ProtoMember(1)]
    public DateTime Since { get; set; }
}
