/*
 * Stores the active flag of the guest-group add-on for a tenant, with an optional outlet, as an
 * immutable record rebuilt by System.Text.Json; only ArchiveMetadata is settable after
 * construction.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.GuestGroupAddons;

using System.Text.Json.Serialization;
using Abstractions;
using Databases;
using Dtos;


[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "GuestGroupAddon", Version = "1.0")]
public class GuestGroupAddon
        : IArchiveModel, ICacheableDto, IVersionableDto
{
        /// <summary>
        /// Parameters bind by name to the get-only properties, so their names must stay in step
        /// with the property names for stored JSON to load.
        /// </summary>
        [JsonConstructor]
        public GuestGroupAddon(
                Guid id,
                DateTime created,
                DateTime modified,
                Guid tenantId,
                Guid? outletId,
                bool isActive)
        {
                Id = id;
                Created = created;
                Modified = modified;
                TenantId = tenantId;
                OutletId = outletId;
                IsActive = isActive;
        }

        public Guid Id { get; }

        public DateTime Created { get; }

        public DateTime Modified { get; }

        public Guid TenantId { get; }

        public Guid? OutletId { get; }

        public bool IsActive { get; }

        public IArchiveMetadata? ArchiveMetadata { get; set; }
}
