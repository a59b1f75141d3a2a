using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Users;
using Weltetor.Wildcat.Shared.Models.Users.Customers;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;

/// <summary>
/// Customer contract sent to every tenant returned by GetTenantIds. IdentityUserId is required
/// here, unlike on TenantUser.
/// </summary>
[ProtoBuf.ProtoContract]
public class Customer : IMessageQueueDto, IUser
{
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	/// <param name="identityUserId"></param>
	/// <param name="name"></param>
	/// <param name="email"></param>
	/// <param name="telephoneNumber"></param>
	/// <param name="languageCode"></param>
	/// <param name="dateOfBirth"></param>
	/// <param name="gender"></param>
	/// <param name="deleted"></param>
	/// <param name="disabled"></param>
	/// <param name="addresses"></param>
	/// <param name="messagingProviders"></param>
	/// <param name="companyCustomer"></param>
	/// <param name="saleSourceId"></param>
	/// <param name="guestGroups"></param>
	/// <param name="saleAllTime"></param>
	public Customer(
		Guid id,
		DateTime created,
		DateTime modified,
		Guid identityUserId,
		PersonalName name,
		EmailAddress email,
		string? telephoneNumber,
		LanguageCode languageCode,
		DateTime dateOfBirth,
		GenderTypes gender,
		DateTime? deleted,
		DateTime? disabled,
		List<CustomerAddress> addresses,
		List<MessagingProvider> messagingProviders,
		bool companyCustomer,
		Guid? saleSourceId,
		List<CustomerGuestGroup> guestGroups,
		List<CustomerSaleAllTime> saleAllTime
	)
	{
		Id = id;
		Created = created;
		Modified = modified;
		IdentityUserId = identityUserId;
		Name = name;
		Email = email;
		TelephoneNumber = telephoneNumber;
		LanguageCode = languageCode;
		DateOfBirth = dateOfBirth;
		Gender = gender;
		Deleted = deleted;
		Disabled = disabled;
		Addresses = addresses;
		MessagingProviders = messagingProviders;
		CompanyCustomer = companyCustomer;
		SaleSourceId = saleSourceId;
		GuestGroups = guestGroups;
		SaleAllTime = saleAllTime;
	}

	/// <summary>
	/// Used by protobuf-net. It leaves all lists null, and GetTenantIds tolerates that.
	/// </summary>
	public Customer()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Modified { get; set; }

	[ProtoBuf.ProtoMember(4)]
	public Guid IdentityUserId { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public PersonalName Name { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public EmailAddress Email { get; set; }

	[ProtoBuf.ProtoMember(7)]
	public string? TelephoneNumber { get; set; }

	[ProtoBuf.ProtoMember(8)]
	public LanguageCode LanguageCode { get; set; }

	[ProtoBuf.ProtoMember(9)]
	public DateTime DateOfBirth { get; set; }

	[ProtoBuf.ProtoMember(10)]
	public GenderTypes Gender { get; set; }

	[ProtoBuf.ProtoMember(11)]
	public DateTime? Deleted { get; set; }

	[ProtoBuf.ProtoMember(12)]
	public DateTime? Disabled { get; set; }


	/// <summary>
	/// The blank lines around tags 13 and 14 have no meaning. Tags must stay sequential and unique.
	/// </summary>
	[ProtoBuf.ProtoMember(13)]
	public List<CustomerAddress> Addresses { get; set; }


	[ProtoBuf.ProtoMember(14)]
	public List<MessagingProvider> MessagingProviders { get; set; }

	[ProtoBuf.ProtoMember(15)]
	public bool CompanyCustomer { get; set; }

	[ProtoBuf.ProtoMember(16)]
	public Guid? SaleSourceId { get; set; }

	[ProtoBuf.ProtoMember(17)]
	public List<CustomerGuestGroup> GuestGroups { get; set; }

	[ProtoBuf.ProtoMember(18)]
	public List<CustomerSaleAllTime> SaleAllTime { get; set; }

	/// <summary>
	/// v1.6 - Added Messng Provider
	/// 1.7 - Added GuestGroups, SaleAllTime
	/// </summary>
	/// <returns></returns>
	public Version GetDtoVersion()
	{
		// Version 1.7 added GuestGroups and SaleAllTime. Readers of an older version will not
		// receive them, so GetTenantIds would return an empty list for those messages.
		return new Version(1, 7);
	}

	/// <summary>
	/// Collects all unique tenant IDs referenced in this customer's guest groups and sale allTime data.
	/// This is the single source of truth for all tenants that need to receive customer updates.
	/// </summary>
	/// <returns>Distinct list of tenant IDs</returns>
	public List<Guid> GetTenantIds()
	{
		// Null lists count as zero. The sum is only an upper bound, because the same tenant can
		// appear in both lists.
		var capacity = (GuestGroups?.Count ?? 0) + (SaleAllTime?.Count ?? 0);
		// Returning early avoids allocating a set when there is nothing to collect.
		if (capacity == 0) return [];

		// The HashSet removes duplicates. For example, two guest groups and three sale rows that
		// all belong to one tenant give a capacity of 5 but a single ID.
		var tenantIds = new HashSet<Guid>(capacity);

		// Collect from guest groups
		if (GuestGroups != null)
		{
			foreach (var gg in GuestGroups)
			{
				// Duplicate additions are ignored by the set.
				tenantIds.Add(gg.TenantId);
			}
		}

		// Collect from sale allTime
		if (SaleAllTime != null)
		{
			// A customer with sales at several outlets of the same tenant still adds that tenant
			// only once.
			foreach (var sat in SaleAllTime)
			{
				tenantIds.Add(sat.TenantId);
			}
		}

		// Convert to list for processing
		return tenantIds.ToList();
	}
}
