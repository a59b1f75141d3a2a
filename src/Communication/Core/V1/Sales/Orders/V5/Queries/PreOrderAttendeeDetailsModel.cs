/*
 * Details of one attendee on a pre-order: contact data, host flag, PIN code, links to a company
 * member or customer, and the items for that attendee. Every scalar field is nullable, so any of
 * them may be absent. Items has no initial value, so it is null after deserialization when no
 * items are sent.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class PreOrderAttendeeDetailsModel
{
    public PreOrderAttendeeDetailsModel(Guid? id,
        string? name,
        string? email,
        string? telephoneNumber,
        bool? isHost,
        string? pinCode,
        Guid? companyMemberId,
        Guid? customerId,
        List<OrderItemModel> items)
    {
        Id= id;
        Name= name;
        Email= email;
        TelephoneNumber= telephoneNumber;
        IsHost= isHost;
        PinCode= pinCode;
        CompanyMemberId= companyMemberId;
        CustomerId= customerId;
        Items = items;
    }

    private PreOrderAttendeeDetailsModel()
    {
        
    }

    /// <summary>
    /// Even Id is nullable here, so an attendee can be sent without an id.
    /// </summary>
    [ProtoMember(1)]public Guid? Id { get; private set; }
    [ProtoMember(2)]public string? Name { get; private set; }
    [ProtoMember(3)]public string? Email { get; private set; }
    [ProtoMember(4)]public string? TelephoneNumber { get; private set; }
    [ProtoMember(5)]public bool? IsHost { get; private set; }
    [ProtoMember(6)]public string? PinCode { get; private set; }
    [ProtoMember(7)]public Guid? CompanyMemberId { get; private set; }
    [ProtoMember(8)]public Guid? CustomerId { get; private set; }
    [ProtoMember(9)]public List<OrderItemModel> Items { get; private set; }
}
