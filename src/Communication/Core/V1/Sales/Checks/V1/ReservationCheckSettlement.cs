/*
 * Records how a reservation's money was settled: a settlement id, a reason enum, a string
 * reference to a policy snapshot, the amounts kept and refunded, and when the settlement happened.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public class ReservationCheckSettlement
{
    public ReservationCheckSettlement(Guid id, ReservationSettlementReasons reason, string policySnapshotReference, decimal keptAmount, decimal refundedAmount, DateTime settledAt)
    {
        Id = id;
        Reason = reason;
        PolicySnapshotReference = policySnapshotReference;
        KeptAmount = keptAmount;
        RefundedAmount = refundedAmount;
        SettledAt = settledAt;
    }

    private ReservationCheckSettlement()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public ReservationSettlementReasons Reason { get; private set; }

    [ProtoMember(3)]
    public string PolicySnapshotReference { get; private set; }

    /// <summary>
    /// Stored as given. Nothing here checks the kept and refunded amounts against each other, so 60
    /// kept and 40 refunded is carried unchanged.
    /// </summary>
    [ProtoMember(4)]
    public decimal KeptAmount { get; private set; }

    [ProtoMember(5)]
    public decimal RefundedAmount { get; private set; }

    [ProtoMember(6)]
    public DateTime SettledAt { get; private set; }
}
