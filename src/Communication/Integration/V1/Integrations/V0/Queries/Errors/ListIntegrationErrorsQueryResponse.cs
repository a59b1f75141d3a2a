/*
 * Wraps the error summaries in a list that both constructors keep non-null, even when the argument
 * is null or deserialization finds no items.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;

[ProtoContract]
public class ListIntegrationErrorsQueryResponse
{
    public ListIntegrationErrorsQueryResponse()
    {
        Items = new List<IntegrationErrorSummaryModel>();
    }

    public ListIntegrationErrorsQueryResponse(List<IntegrationErrorSummaryModel> items)
    {
        Items = items ?? new List<IntegrationErrorSummaryModel>();
    }

    [ProtoMember(1)]
    public List<IntegrationErrorSummaryModel> Items { get; set; }
}
