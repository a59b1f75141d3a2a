/*
 * Models a tenant's product group as a MongoDB document and works out which account ids apply to
 * it. Account lookups draw on two sources: the group-wide Accounts list, matched by order-format
 * flags, and the per-outlet OutletSettings. The single-account lookup prefers a format match and
 * falls back to the outlet setting. The set-returning lookups merge both sources, and the HashSet
 * drops duplicates.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.ProductGroups;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "ProductGroup", Version = "1.1")]
[method: JsonConstructor]
public class ProductGroup(
	Guid id,
	DateTime created,
	DateTime modified,
	Guid tenantId,
	string name,
	DateTime? deleted,
	ProductGroupTypes type,
	bool isSystemProductGroup,
	IReadOnlyCollection<ProductGroupTax> taxes,
	IReadOnlyCollection<ProductGroupAccount> accounts,
	IReadOnlyCollection<ProductGroupOutletSettings> outletSettings,
	IReadOnlyCollection<ProductGroupTag> tags) :
	IArchiveModel, IMongoDbSyncable
{
	public Guid Id { get; } = id;
	public DateTime Created { get; } = created;
	public DateTime Modified { get; } = modified;
	public Guid TenantId { get; } = tenantId;
	public string Name { get; } = name;
	public DateTime? Deleted { get; } = deleted;
	public ProductGroupTypes Type { get; } = type;
	public bool IsSystemProductGroup { get; } = isSystemProductGroup;
	public IReadOnlyCollection<ProductGroupTax> Taxes { get; } = taxes;
	public IReadOnlyCollection<ProductGroupAccount> Accounts { get; } = accounts;
	public IReadOnlyCollection<ProductGroupOutletSettings> OutletSettings { get; } = outletSettings;
	public IReadOnlyCollection<ProductGroupTag> Tags { get; } = tags;

	public IArchiveMetadata? ArchiveMetadata { get; set; }

	/// <summary>
	/// Returns the AccountId of the first outlet setting whose OutletId matches. It returns null
	/// when OutletSettings is null, when no setting matches, or when the matching setting has no
	/// account.
	/// </summary>
	public Guid? GetAccountId(Guid outletId)
	{
		// Guards against a null collection even though the parameter type is non-nullable.
		if (OutletSettings is null)
		{
			return null;
		}

		return OutletSettings.FirstOrDefault(settings => settings.OutletId == outletId)?.AccountId;
	}
	public Guid? GetAccountId(OrderFormats orderFormat, Guid outletId)
	{
		if (Accounts is not null)
		{
			// HasFlag is true when every bit of orderFormat is set in the account's formats, and
			// the first such account in collection order wins. For example, an account with
			// formats A|B matches a request for A. A zero orderFormat matches every account,
			// because HasFlag of zero is always true.
			var account = Accounts.FirstOrDefault(a => a.OrderFormats.HasFlag(orderFormat));
			if (account is not null)
			{
				return account.AccountId;
			}
		}

		// Reached when Accounts is null or no account covers the format; the outlet setting
		// decides, and it may also give null.
		return GetAccountId(outletId);
	}

	/// <summary>
	/// Gathers every Accounts id plus every non-null outlet-setting account across all outlets,
	/// with duplicates collapsing in the set. The result is empty when both collections are null or
	/// empty.
	/// </summary>
	public HashSet<Guid> GetAccountIds()
	{
		var accountIds = new HashSet<Guid>();

		if (Accounts is not null)
		{
			foreach (var account in Accounts)
			{
				accountIds.Add(account.AccountId);
			}
		}

		if (OutletSettings is not null)
		{
			foreach (ProductGroupOutletSettings settings in OutletSettings)
			{
				if (settings.AccountId.HasValue)
				{
					accountIds.Add(settings.AccountId.Value);
				}
			}
		}

		return accountIds;
	}

	/// <summary>
	/// Same as the parameterless overload, except that only outlet settings for outletId
	/// contribute. Group-wide accounts are still all included, whatever their order formats.
	/// </summary>
	public HashSet<Guid> GetAccountIds(Guid outletId)
	{
		var accountIds = new HashSet<Guid>();

		if (Accounts is not null)
		{
			foreach (var account in Accounts)
			{
				accountIds.Add(account.AccountId);
			}
		}

		if (OutletSettings is not null)
		{
			foreach (ProductGroupOutletSettings settings in OutletSettings.Where(settings => settings.OutletId == outletId))
			{
				if (settings.AccountId.HasValue)
				{
					accountIds.Add(settings.AccountId.Value);
				}
			}
		}

		return accountIds;
	}
}
