/*
 * Describes one entry in a report's Clients list: two ids, a name, a count of cash box openings,
 * licence details and the change sums.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportClient : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportClient(
        Guid id,
        string name,
        int cashBoxOpenCount,
        IReadOnlyCollection<VoucherBasisReportChangeSum> changeSums,
        Guid clientId,
        string? licenseLegalName,
        string? licenseProductionNumber)
    {
        Id = id;
        Name = name;
        CashBoxOpenCount = cashBoxOpenCount;
        // The collection is stored by reference and typed only as read-only here; whatever object
        // the caller passes is what the serializers later read.
        ChangeSums = changeSums;
        ClientId = clientId;
        LicenseLegalName = licenseLegalName;
        LicenseProductionNumber = licenseProductionNumber;
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public string Name { get; private set; }

    [ProtoMember(3)]
    public int CashBoxOpenCount { get; private set; }

    [ProtoMember(4)]
    public IReadOnlyCollection<VoucherBasisReportChangeSum> ChangeSums { get; private set; }

    [ProtoMember(5)]
    public Guid ClientId { get; private set; }

    /// <summary>
    /// Both licence fields are nullable. A null is stored as null and, since protobuf writes no
    /// bytes for it, stays null after a round trip.
    /// </summary>
    [ProtoMember(6)]
    public string? LicenseLegalName { get; private set; }

    [ProtoMember(7)]
    public string? LicenseProductionNumber { get; private set; }

    private VoucherBasisReportClient() { }
}
