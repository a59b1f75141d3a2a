/*
 * Summarises one check of a reservation: its table, ticket number, whether it is the master or a
 * split from a parent check, its item count, total and remaining amounts, and its closed, deleted
 * and pending-payment flags.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationChecks;

[ProtoContract]
public sealed class ReservationCheckSummary
{
    public ReservationCheckSummary(
        Guid checkId,
        Guid? coreTableId,
        long ticketNumber,
        bool isMaster,
        Guid? splitParentId,
        int itemCount,
        decimal totalAmount,
        decimal remainingAmountToPay,
        bool isClosed,
        bool isDeleted,
        bool hasPendingPayment)
    {
        CheckId = checkId;
        CoreTableId = coreTableId;
        TicketNumber = ticketNumber;
        IsMaster = isMaster;
        SplitParentId = splitParentId;
        ItemCount = itemCount;
        TotalAmount = totalAmount;
        RemainingAmountToPay = remainingAmountToPay;
        IsClosed = isClosed;
        IsDeleted = isDeleted;
        HasPendingPayment = hasPendingPayment;
    }

    private ReservationCheckSummary()
    {
    }

    [ProtoMember(1)]
    public Guid CheckId { get; private set; }

    /// <summary>
    /// Nullable. A null is not written to the message and comes back as null.
    /// </summary>
    [ProtoMember(2)]
    public Guid? CoreTableId { get; private set; }

    [ProtoMember(3)]
    public long TicketNumber { get; private set; }

    [ProtoMember(4)]
    public bool IsMaster { get; private set; }

    /// <summary>
    /// The constructor sets IsMaster and SplitParentId independently of each other, so nothing here
    /// ties one to the other.
    /// </summary>
    [ProtoMember(5)]
    public Guid? SplitParentId { get; private set; }

    [ProtoMember(6)]
    public int ItemCount { get; private set; }

    [ProtoMember(7)]
    public decimal TotalAmount { get; private set; }

    /// <summary>
    /// Supplied by the sender and not derived from TotalAmount here: a total of 120 with 45
    /// remaining is carried exactly as given.
    /// </summary>
    [ProtoMember(8)]
    public decimal RemainingAmountToPay { get; private set; }

    [ProtoMember(9)]
    public bool IsClosed { get; private set; }

    [ProtoMember(10)]
    public bool IsDeleted { get; private set; }

    [ProtoMember(11)]
    public bool HasPendingPayment { get; private set; }
}
