/*
 * Models a guest group of a tenant: its name, a default flag, optional discount ids, an optional
 * deletion time, and the customers and companies linked to it. The scalar fields are fixed at
 * construction. Customers and Companies, however, are plain lists that callers can change in
 * place. Each member link carries its own id and timestamps next to the customer or company id it
 * points to.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.GuestGroups;

using System.Text.Json.Serialization;
using Abstractions;
using Databases;
using Dtos;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "GuestGroup", Version = "1.2")]
public class GuestGroup
        : IArchiveModel, ICacheableDto, IVersionableDto
{
        /// <summary>
        /// Unlike the gift-card models, customers and companies are stored exactly as given, so a
        /// null list stays null and readers must check it before iterating.
        /// </summary>
        [JsonConstructor]
        public GuestGroup(
                Guid id,
                string name,
                DateTime created,
                DateTime modified,
                Guid tenantId,
                bool isDefault,
                Guid? signInDiscountId,
                Guid? walletDiscountId,
                DateTime? deleted,
                List<GuestGroupCustomer> customers,
                List<GuestGroupCompany> companies)
        {
                Id = id;
                Name = name;
                Created = created;
                Modified = modified;
                TenantId = tenantId;
                IsDefault = isDefault;
                SignInDiscountId = signInDiscountId;
                WalletDiscountId = walletDiscountId;
                Deleted = deleted;
                Customers = customers;
                Companies = companies;
        }

        public Guid Id { get; }

        public string Name { get; }

        public DateTime Created { get; }

        public DateTime Modified { get; }

        public Guid TenantId { get; }

        public bool IsDefault { get; }

        public Guid? SignInDiscountId { get; }

        public Guid? WalletDiscountId { get; }

        public DateTime? Deleted { get; }

        public List<GuestGroupCustomer> Customers { get; }

        public List<GuestGroupCompany> Companies { get; }

        public IArchiveMetadata? ArchiveMetadata { get; set; }
}

/// <summary>
/// The primary constructor is this type's only public constructor, so System.Text.Json binds it by
/// parameter name when reading a group's member list.
/// </summary>
public class GuestGroupCustomer(Guid id, DateTime created, DateTime modified, Guid customerId) 
        : IDto
{
    public Guid Id { get; } = id;

    public DateTime Created { get; } = created;

    public DateTime Modified { get; } = modified;

    public Guid CustomerId { get; } = customerId;
}

public class GuestGroupCompany(Guid id, DateTime created, DateTime modified, Guid companyId) 
        : IDto
{
    public Guid Id { get; } = id;

    public DateTime Created { get; } = created;

    public DateTime Modified { get; } = modified;

    public Guid CompanyId { get; } = companyId;
}
