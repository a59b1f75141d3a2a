/*
 * Asks to settle a reservation check, keeping a given amount for a settlement reason tied to a
 * policy snapshot reference. It can be carried by protobuf-net or by either JSON library. The cap
 * flag is false for callers that use the shorter constructor.
 */
using ProtoBuf;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.SettleReservation;

[ProtoContract]
public class SettleReservationCheckCommand
{
    /// <summary>
    /// Chains to the full constructor with capKeptAmountToAvailable set to false, so eight-argument
    /// callers never request the cap.
    /// </summary>
    public SettleReservationCheckCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        decimal keptAmount,
        ReservationSettlementReasons reason,
        string policySnapshotReference,
        string idempotencyKey)
        : this(
            tenantId,
            outletId,
            reservationId,
            checkId,
            keptAmount,
            reason,
            policySnapshotReference,
            idempotencyKey,
            capKeptAmountToAvailable: false)
    {
    }

    /// <summary>
    /// Both attributes mark this constructor for System.Text.Json and Newtonsoft.Json, which need
    /// one chosen when several public constructors exist. They match its parameters to properties
    /// by name, so renaming a parameter breaks JSON reads.
    /// </summary>
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public SettleReservationCheckCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        decimal keptAmount,
        ReservationSettlementReasons reason,
        string policySnapshotReference,
        string idempotencyKey,
        bool capKeptAmountToAvailable)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        KeptAmount = keptAmount;
        Reason = reason;
        PolicySnapshotReference = policySnapshotReference;
        IdempotencyKey = idempotencyKey;
        CapKeptAmountToAvailable = capKeptAmountToAvailable;
    }

    private SettleReservationCheckCommand()
    {
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid CheckId { get; private set; }
    [ProtoMember(5)] public decimal KeptAmount { get; private set; }
    [ProtoMember(6)] public ReservationSettlementReasons Reason { get; private set; }
    [ProtoMember(7)] public string PolicySnapshotReference { get; private set; }
    [ProtoMember(8)] public string IdempotencyKey { get; private set; }
    /// <summary>
    /// When tag 9 is absent on the wire, the flag reads back as false.
    /// </summary>
    [ProtoMember(9)] public bool CapKeptAmountToAvailable { get; private set; }
}
