/*
 * Defines the reply to opening reservation table checks, plus the two item types it shares with
 * the command. ReservationTableCheckRequest names a table and its guest count.
 * ReservationTableCheckResult echoes the table id and guest count together with the created check
 * id and ticket number. All three cannot be changed after construction and rely on private
 * parameterless constructors for protobuf-net.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.OpenReservationTableChecks;

[ProtoContract]
public sealed class OpenReservationTableChecksCommandResponse
{
    public OpenReservationTableChecksCommandResponse(List<ReservationTableCheckResult> checks)
    {
        Checks = checks ?? new List<ReservationTableCheckResult>();
    }

    private OpenReservationTableChecksCommandResponse()
    {
        // Creating the list here keeps Checks non-null when the response carries no results.
        Checks = new List<ReservationTableCheckResult>();
    }

    [ProtoMember(1)] public List<ReservationTableCheckResult> Checks { get; private set; }
}

[ProtoContract]
public sealed class ReservationTableCheckRequest
{
    public ReservationTableCheckRequest(Guid coreTableId, int guestCount)
    {
        CoreTableId = coreTableId;
        GuestCount = guestCount;
    }

    private ReservationTableCheckRequest()
    {
    }

    [ProtoMember(1)] public Guid CoreTableId { get; private set; }
    [ProtoMember(2)] public int GuestCount { get; private set; }
}

[ProtoContract]
public sealed class ReservationTableCheckResult
{
    public ReservationTableCheckResult(Guid checkId, Guid coreTableId, long ticketNumber, int guestCount)
    {
        CheckId = checkId;
        CoreTableId = coreTableId;
        TicketNumber = ticketNumber;
        GuestCount = guestCount;
    }

    private ReservationTableCheckResult()
    {
    }

    [ProtoMember(1)] public Guid CheckId { get; private set; }
    [ProtoMember(2)] public Guid CoreTableId { get; private set; }
    [ProtoMember(3)] public long TicketNumber { get; private set; }
    [ProtoMember(4)] public int GuestCount { get; private set; }
}
