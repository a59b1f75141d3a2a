/*
 * Bundles the numbers tied to one ticket: the ticket group Guid, a required ticket number, and
 * optional reference, serial and refund serial numbers. Values are stored as given with no checks,
 * and all five take part in equality.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class Incremental : ValueObject<Incremental>
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public Incremental(Guid ticketGroupId, long ticketNumber, long? referenceNumber, long? serialNumber, long? refundSerialNumber)
    {
        TicketGroupId = ticketGroupId;
        TicketNumber = ticketNumber;
        ReferenceNumber = referenceNumber;
        SerialNumber = serialNumber;
        RefundSerialNumber = refundSerialNumber;
    }

    /// <summary>
    /// Leaves TicketGroupId empty, TicketNumber at 0 and the three optional numbers null.
    /// </summary>
    private Incremental()
    {
    }

    /// <summary>
    /// The ProtoMember numbers 1 through 5 are protobuf field tags, and changing one means data
    /// already serialized no longer maps back to this member.
    /// </summary>
    [ProtoMember(1)]
    public Guid TicketGroupId { get; private set; }

    [ProtoMember(2)]
    public long TicketNumber { get; private set; }

    [ProtoMember(3)]
    public long? ReferenceNumber { get; private set; }

    [ProtoMember(4)]
    public long? SerialNumber { get; private set; }

    [ProtoMember(5)]
    public long? RefundSerialNumber { get; private set; }

    public override Incremental CopyOf()
    {
        return new Incremental(TicketGroupId, TicketNumber, ReferenceNumber, SerialNumber, RefundSerialNumber);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return TicketGroupId;
        yield return TicketNumber;
        yield return ReferenceNumber;
        yield return SerialNumber;
        yield return RefundSerialNumber;
    }
}
