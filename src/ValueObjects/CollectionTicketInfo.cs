/*
 * Pairs a collection ticket Guid with its numeric ticket number as an immutable value object. Both
 * values are copied and compared, and they carry protobuf tags 1 and 2.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class CollectionTicketInfo : ValueObject<CollectionTicketInfo>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CollectionTicketInfo(Guid collectionTicketId, long ticketNumber)
    {
        CollectionTicketId = collectionTicketId;
        TicketNumber = ticketNumber;
    }
    private CollectionTicketInfo()
    {
    }
    [ProtoMember(tag: 1)]
    public Guid CollectionTicketId { get; private set; }
    [ProtoMember(tag: 2)]
    public long TicketNumber { get; private set; }
    /// <summary>
    /// Both members are value types, so this copy shares nothing with the original.
    /// </summary>
    public override CollectionTicketInfo CopyOf() => new(CollectionTicketId, TicketNumber);

    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return CollectionTicketId;
        yield return TicketNumber;
    }
}
