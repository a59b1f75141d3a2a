/*
 * Carries an obsolete record that ties an outlet to the checkout, check, order and collection
 * ticket it concerns. It also holds the ticket, serial, reference and refund serial numbers, a
 * prediction flag, and a list of ticket links. The Newtonsoft constructor assigns each argument
 * directly, and the private parameterless constructor serves serializers. Protobuf tags 1 to 14
 * follow the parameter order.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Incrementals;

#region

using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using ProtoBuf;

#endregion

[ProtoContract]
[Obsolete("Remove when incrementals is being fully removed. Use value object instead.")]
public class Incremental : IMessageQueueDto
{
    /// <summary>
    /// This attribute is Newtonsoft.Json's, because that namespace is the one imported here. JSON
    /// fields bind to these parameters by name.
    /// </summary>
    [JsonConstructor]
    public Incremental(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        Guid? checkoutId,
        Guid? checkId,
        Guid? orderId,
        Guid? collectionTicketId,
        long? ticketNumber,
        long? serialNumber,
        long? referenceNumber,
        long? refundSerialNumber,
        bool isPredicted,
        List<IncrementalTicket> tickets)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        CheckoutId = checkoutId;
        CheckId = checkId;
        OrderId = orderId;
        CollectionTicketId = collectionTicketId;
        // Every number is nullable, so an unset number stays null and is distinct from an assigned
        // 0.
        TicketNumber = ticketNumber;
        SerialNumber = serialNumber;
        ReferenceNumber = referenceNumber;
        RefundSerialNumber = refundSerialNumber;
        IsPredicted = isPredicted;
        Tickets = tickets;
    }

    private Incremental()
    { }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public Guid OutletId { get; set; }

    [ProtoMember(5)]
    public Guid? CheckoutId { get; set; }

    [ProtoMember(6)]
    public Guid? CheckId { get; set; }

    [ProtoMember(7)]
    public Guid? OrderId { get; set; }

    [ProtoMember(8)]
    public Guid? CollectionTicketId { get; set; }

    [ProtoMember(9)]
    public long? TicketNumber { get; set; }

    [ProtoMember(10)]
    public long? SerialNumber { get; set; }

    [ProtoMember(11)]
    public long? ReferenceNumber { get; set; }

    [ProtoMember(12)]
    public long? RefundSerialNumber { get; set; }

    [ProtoMember(13)]
    public bool IsPredicted { get; set; }

    /// <summary>
    /// Each ticket is its own protobuf contract, nested as a sub-message under tag 14. The list is
    /// stored as passed, so a null argument stays null.
    /// </summary>
    [ProtoMember(14)]
    public List<IncrementalTicket> Tickets { get; set; }

    /// <summary>
    /// The version is fixed at 1.0.
    /// </summary>
    public Version GetDtoVersion() => new(1, 0);
}
