/*
 * Per-outlet snapshot holding the tenant and the disabled and deleted times. It also holds counts
 * and oldest times for old open checks, a count of open checks with failed payments, and a count
 * and oldest time for unprinted items needing action, plus the status of each POS client. Nullable
 * times are null when not sent. PosClients starts empty, so a message without clients deserializes
 * to an empty list.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;

[ProtoContract]
public class OutletOperationsSummaryModel
{
    public OutletOperationsSummaryModel()
    {
        PosClients = [];
    }

    [ProtoMember(1)]
    public Guid OutletId { get; set; }

    [ProtoMember(2)]
    public Guid TenantId { get; set; }

    [ProtoMember(3)]
    public DateTime? OutletDisabled { get; set; }

    [ProtoMember(4)]
    public DateTime? OutletDeleted { get; set; }

    [ProtoMember(5)]
    public int OldOpenCheckCount { get; set; }

    [ProtoMember(6)]
    public DateTime? OldestOpenCheckCreated { get; set; }

    [ProtoMember(7)]
    public int OpenCheckWithFailedPaymentCount { get; set; }

    [ProtoMember(8)]
    public int UnprintedNeedsActionCount { get; set; }

    [ProtoMember(9)]
    public DateTime? OldestUnprintedNeedsActionGaveUpAt { get; set; }

    [ProtoMember(10)]
    public List<PosClientStatusModel> PosClients { get; set; }
}
