/*
 * Checks that audit log events survive the message queue and protobuf serialization, and that each
 * audit log type carries exactly one group. The round-trip test posts every sample event on the
 * audit log topic through one message box. It waits until the receiver holds as many events as
 * were sent, then compares each event's JSON with the received copy of its type and with a
 * protobuf deep clone.
 */
using System.Reflection;
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf.Meta;
using Weltetor.Wildcat.Shared.AuditLogs;
using Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.Tests.MessageQueue;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.AuditLogs;

[Collection("In-process locks")]
public class AuditLogTests
{
    [Fact]
    public async Task Audit_log_events_travel_on_the_auditlog_topic_and_round_trip_through_protobuf()
    {
        await using var host = await MessageQueueHost.StartAsync(c => c.RegisterSampleAuditLogs());
        var events = SampleAuditLogs.CreateEvents();
        await using (var scope = host.Services.GetRequiredService<ILifetimeScope>().BeginLifetimeScope())
        {
            var messageBox = scope.Resolve<IMessageBox>();
            foreach (var item in events)
                messageBox.PostMessage(Topics.AuditLog, EventTypes.Created, [item]);
            // Posting only queues the events; Send dispatches them, and waiting for completion
            // here happens before the scope and its message box are disposed.
            await (await messageBox.Send(CancellationToken.None))!.WaitForCompletion(CancellationToken.None);
        }

        var received = host.Services.GetRequiredService<SampleReceivedAuditLogs>();
        // Polls until the receiver has collected exactly as many events as were posted, so the
        // comparisons below see the full set.
        await MessageQueueHost.WaitUntil(() => received.All.Count == events.Count);
        foreach (var item in events)
        {
            var json = JsonConvert.SerializeObject(item);
            // Single matches by runtime type, so the sample events may hold at most one event of
            // each type, or this throws.
            Assert.Equal(json, JsonConvert.SerializeObject(received.All.Single(i => i.GetType() == item.GetType())));
            // protobuf-net keeps the instant, not DateTime.Kind (read back as Unspecified): compared as UTC.
            var utc = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc };
            Assert.Equal(json, JsonConvert.SerializeObject(RuntimeTypeModel.Default.DeepClone((object)item), utc));
        }

        // A ticketed check keeps its sales location through the envelope's JSON.
        var split = (CheckSplitAuditLogEvent)events[0];
        var ticketed = new CheckTicketedAuditLogEvent(split.CheckId, split.ClientId, split.OutletId, split.TenantUserId, Guid.NewGuid(),
            split.SalesLocation, split.Items, split.AuditLogMetadata, split.SourceModified, split.Timestamp, split.Incremental);
        Assert.Equal(split.SalesLocation, JToken.FromObject(ticketed).ToObject<CheckTicketedAuditLogEvent>()!.SalesLocation);
    }

    [Fact]
    public void Each_audit_log_type_carries_one_group()
    {
        // Reads each enum value from its public static fields; Single throws unless every value
        // has exactly one GroupType attribute, and ToDictionary throws if two names share a value.
        var groups = typeof(AuditLogTypes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .ToDictionary(i => (AuditLogTypes)i.GetValue(null)!, i => i.GetCustomAttributes<GroupType>().Single().Group);

        Assert.Equal(AuditLogGroupTypes.All, groups[AuditLogTypes.None]);
        Assert.Equal(AuditLogGroupTypes.All, groups[AuditLogTypes.VoucherBasisPublish]);
        Assert.Equal(AuditLogGroupTypes.Check, groups[AuditLogTypes.CheckSplit]);
        Assert.Equal(AuditLogGroupTypes.Check, groups[AuditLogTypes.PayAndGoOriginalCheckPaymentCompleted]);
        Assert.Equal(AuditLogGroupTypes.ManagementHistory, groups[AuditLogTypes.TaxCreated]);
        Assert.Equal(AuditLogGroupTypes.ManagementHistory, groups[AuditLogTypes.ProductRemovedFromOutlet]);
        Assert.Equal(AuditLogGroupTypes.OutletClient, groups[AuditLogTypes.CashBoxOpen]);
        Assert.Equal(AuditLogGroupTypes.OutletClient, groups[AuditLogTypes.PosChangeSumUpdated]);
        // No audit log type may belong to the voucher group.
        Assert.DoesNotContain(AuditLogGroupTypes.Voucher, groups.Values);
    }
}
