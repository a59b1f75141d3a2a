/*
 * Represents a tenant's wallet in the MongoDB collection "Wallet" at version "1.0". It holds a
 * wallet number, a Money balance, optional customer, discount, tax and outlet links, and provider
 * details. Both System.Text.Json and Newtonsoft.Json build it through the one constructor. Two
 * flags are computed from the stored dates rather than stored themselves.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Wallets;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Wallet", Version = "1.0")]
public class Wallet : IArchiveModel
{
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public Wallet(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        Guid? customerId,
        string walletNumber,
        WalletNumberTypes walletNumberType,
        DateTime? soldDate,
        DateTime? expiryDate,
        Money balance,
        Guid? discountId,
        bool isActive,
        Guid? taxId,
        DateTime? deleted,
        WalletProviderTypes providerType,
        Guid? soldOutletId,
        string? providerIdentifier,
        bool isImported)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        CustomerId = customerId;
        WalletNumber = walletNumber;
        WalletNumberType = walletNumberType;
        SoldDate = soldDate;
        ExpiryDate = expiryDate;
        Balance = balance;
        DiscountId = discountId;
        IsActive = isActive;
        TaxId = taxId;
        Deleted = deleted;
        ProviderType = providerType;
        SoldOutletId = soldOutletId;
        ProviderIdentifier = providerIdentifier;
        IsImported = isImported;
    }

    public Guid Id { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    public Guid TenantId { get; }

    public Guid? CustomerId { get; }

    public string WalletNumber { get; }

    public WalletNumberTypes WalletNumberType { get; }

    public DateTime? SoldDate { get; }

    public DateTime? ExpiryDate { get; }

    public Money Balance { get; }

    public Guid? DiscountId { get; }

    public bool IsActive { get; }

    public Guid? TaxId { get; }

    public DateTime? Deleted { get; }

    public WalletProviderTypes ProviderType { get; }

    public Guid? SoldOutletId { get; }

    /// <summary>
    /// Together with ArchiveMetadata, this is the only property with a public setter, so
    /// ProviderIdentifier can change after construction.
    /// </summary>
    public string? ProviderIdentifier { get; set; }

    public bool IsImported { get; }

    /// <summary>
    /// Marked as ignored for both serializers, so it is computed from Deleted on each read and
    /// never written out; a wallet with Deleted set to any date reports true.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [JsonIgnore]
    public bool IsDeleted => Deleted.HasValue;

    /// <summary>
    /// Likewise ignored by both serializers. It is true exactly when SoldDate has a value, so a
    /// wallet with a null SoldDate counts as unpublished whatever IsActive says.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [JsonIgnore]
    public bool IsPublished => SoldDate.HasValue;

    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
