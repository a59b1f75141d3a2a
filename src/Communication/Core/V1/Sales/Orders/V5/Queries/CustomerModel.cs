/*
 * Protobuf contract for the customer on an order. It holds contact details, an optional address
 * and two optional ids, and each member is nullable so absent fields read as null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class CustomerModel {
	public CustomerModel( string? email, Guid? customerId, Guid? identityUserId, string? name, string? phone, AddressModel? address ) {
		Email = email;
		CustomerId = customerId;
		IdentityUserId = identityUserId;
		Name = name;
		Phone = phone;
		Address = address;
	}

	/// <summary>
	/// Used by the serializer only.
	/// </summary>
	private CustomerModel() {
	}

	[ProtoMember( 1 )]
	public string? Email { get; private set; }

	/// <summary>
	/// Both ids are optional and independent of each other, so either, both or neither may be
	/// present.
	/// </summary>
	[ProtoMember( 2 )]
	public Guid? CustomerId { get; private set; }

	[ProtoMember( 3 )]
	public Guid? IdentityUserId { get; private set; }

	[ProtoMember( 4 )]
	public string? Name { get; private set; }

	[ProtoMember( 5 )]
	public string? Phone { get; private set; }

	[ProtoMember( 6 )]
	public AddressModel? Address { get; private set; }
}
