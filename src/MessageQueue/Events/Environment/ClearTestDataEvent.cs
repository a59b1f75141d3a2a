/*
 * Event naming the tenant whose test data is to be cleared, sent as protobuf field 1; it reports
 * DTO version 1.0 with no sub-versions.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Environment;

[ProtoContract]
public class ClearTestDataEvent : BaseEvent
{
    public ClearTestDataEvent() { }

    public ClearTestDataEvent(Guid tenantId)
    {
        TenantId = tenantId;
    }

    [ProtoMember(1)]
    public Guid TenantId { get; set; }

    public override Version GetDtoVersion()
    {
        return new Version(1, 0);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        return Enumerable.Empty<Version>();
    }
}
