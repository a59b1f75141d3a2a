/*
 * Links an obsolete incremental record to one ticket through TicketId, with its own id and
 * timestamps. It travels nested inside Incremental's ticket list under tag 14.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Incrementals;

#region

using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

#endregion

[ProtoContract]
[Obsolete("Remove when incrementals is being fully removed.")]
public class IncrementalTicket : IMessageQueueDto
{
    public IncrementalTicket(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid ticketId)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TicketId = ticketId;
    }

    /// <summary>
    /// A public parameterless constructor, so serializers and callers can build an empty instance
    /// and set the properties afterwards.
    /// </summary>
    public IncrementalTicket()
    { }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public Guid TicketId { get; set; }

    public Version GetDtoVersion() => new(1, 0);
}
