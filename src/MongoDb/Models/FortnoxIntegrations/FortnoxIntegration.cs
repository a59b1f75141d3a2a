/*
 * Holds one outlet's FortnoxIntegration settings within a tenant, stored in MongoDB under the
 * collection name FortnoxIntegration at version 1.1. The System.Text.Json constructor sets four
 * sync switches, a support-email switch, a voucher series and an administrative email once. Only
 * ArchiveMetadata can change afterwards.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.FortnoxIntegrations;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "FortnoxIntegration", Version = "1.1")]
public class FortnoxIntegration : IArchiveModel
{
    /// <summary>
    /// System.Text.Json matches parameters to properties by name, not position. Each property is
    /// set independently, so the order of the assignments below does not matter.
    /// </summary>
    [JsonConstructor]
    public FortnoxIntegration(Guid id,
                              DateTime created,
                              DateTime modified,
                              Guid tenantId,
                              Guid outletId,
                              bool syncCustomers,
                              bool syncZReports,
                              bool syncInvoices,
                              string voucherSeries,
                              string administrativeEmail,
                              bool sendSupportEmail,
                              bool syncDuplicateCustomers)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        OutletId = outletId;
        SyncCustomers = syncCustomers;
        SyncZReports = syncZReports;
        VoucherSeries = voucherSeries;
        SyncInvoices = syncInvoices;
        AdministrativeEmail = administrativeEmail;
        SendSupportEmail = sendSupportEmail;
        SyncDuplicateCustomers = syncDuplicateCustomers;
    }
    
    public Guid Id { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    public Guid TenantId { get; }
    
    public Guid OutletId { get; }
    
    public bool SyncCustomers { get; }
    
    public bool SyncZReports { get; }
    
    public bool SyncInvoices { get; }
    
    /// <summary>
    /// Stored as given, with no format or empty check.
    /// </summary>
    public string VoucherSeries { get; }
    
    /// <summary>
    /// Stored as given, with no address format check and no null check.
    /// </summary>
    public string AdministrativeEmail { get; }
    
    public bool SendSupportEmail { get; }
    
    public bool SyncDuplicateCustomers { get; }
    
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
