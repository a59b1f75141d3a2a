/*
 * Protobuf contract for a postal address in order query results, with an optional location. Every
 * member is nullable, so a sender may leave any field out and the reader then sees null for it.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class AddressModel {
	public AddressModel( string? street, string? zipCode, string? city, string? state, string? country, LocationModel? location ) {
		Street = street;
		ZipCode = zipCode;
		City = city;
		State = state;
		Country = country;
		Location = location;
	}

	/// <summary>
	/// Used only by the serializer; unset fields stay null.
	/// </summary>
	private AddressModel() {
	}

	[ProtoMember( 1 )]
	public string? Street { get; private set; }

	[ProtoMember( 2 )]
	public string? ZipCode { get; private set; }

	[ProtoMember( 3 )]
	public string? City { get; private set; }

	[ProtoMember( 4 )]
	public string? State { get; private set; }

	[ProtoMember( 5 )]
	public string? Country { get; private set; }

	/// <summary>
	/// Nested message, which is null when field 6 is absent.
	/// </summary>
	[ProtoMember( 6 )]
	public LocationModel? Location { get; private set; }
}
