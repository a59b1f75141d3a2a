/*
 * Protobuf contract for the company on an order: its ids, name, business number, address, email
 * and the member linked to it. All members are nullable except Address, and the private
 * constructor is there for the serializer.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class CompanyModel {
	public CompanyModel( Guid? companyId, string? companyName, string? businessNumber, GeneralAddressModel address, string? email, Guid? memberId,
		string? memberName ) {
		CompanyId = companyId;
		CompanyName = companyName;
		BusinessNumber = businessNumber;
		Address = address;
		Email = email;
		MemberId = memberId;
		MemberName = memberName;
	}

	/// <summary>
	/// Leaves every property at its default until the serializer fills the fields found in the
	/// message.
	/// </summary>
	private CompanyModel() {
	}

	[ProtoMember( 1 )]
	public Guid? CompanyId { get; private set; }

	[ProtoMember( 2 )]
	public string? CompanyName { get; private set; }

	[ProtoMember( 3 )]
	public string? BusinessNumber { get; private set; }

	/// <summary>
	/// Declared non-nullable, but null! only silences the compiler, so it is null when field 4 was
	/// not sent.
	/// </summary>
	[ProtoMember( 4 )]
	public GeneralAddressModel Address { get; private set; } = null!;

	[ProtoMember( 5 )]
	public string? Email { get; private set; }

	[ProtoMember( 6 )]
	public Guid? MemberId { get; private set; }

	[ProtoMember( 7 )]
	public string? MemberName { get; private set; }
}
