/*
 * Per-integration error summary row: owning tenant and optional outlet, integration id and type,
 * error count, and the last error and last success times, either of which may be absent.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;

[ProtoContract]
public class IntegrationErrorSummaryModel
{
    [ProtoMember(1)]
    public Guid TenantId { get; set; }

    [ProtoMember(2)]
    public Guid? OutletId { get; set; }

    [ProtoMember(3)]
    public Guid IntegrationId { get; set; }

    [ProtoMember(4)]
    public IntegrationTypes IntegrationType { get; set; }

    [ProtoMember(5)]
    public int ErrorCount { get; set; }

    [ProtoMember(6)]
    public DateTime? LastErrorAt { get; set; }

    [ProtoMember(7)]
    public DateTime? LastSuccessAt { get; set; }
}
