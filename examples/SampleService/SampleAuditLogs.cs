/*
 * Posts sample audit-log events to the message queue and collects them again when they are
 * consumed. The POST endpoint puts each event from CreateEvents into its own message on the
 * audit-log topic, sends the box and waits for processing. The consumer decorator wraps the
 * queue's consumer service and turns audit-log envelopes back into typed events. It stores them in
 * the singleton SampleReceivedAuditLogs, which the GET endpoint reads. The registrations must be
 * made before the container is built, or no decorator wraps the consumer.
 */
using System.Collections.Concurrent;
using Autofac;
using Weltetor.Wildcat.Shared.AuditLogs.Events;
using Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;
using Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients;
using Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Weltetor.Wildcat.Shared.ValueObjects;
using Unit = Weltetor.Wildcat.Shared.ValueObjects.Unit;

/// <summary>
/// Audit-log events on the "auditlog" topic: POST /auditlogs posts one event of three families through the
/// MessageBox; the consumer reads each back with envelope.GetData&lt;T&gt;() and GET /auditlogs shows them.
/// </summary>
public static class SampleAuditLogs
{
    public static void AddSampleAuditLogs(this WebApplicationBuilder builder)
    {
        builder.Host.ConfigureContainer<ContainerBuilder>(container => container.RegisterSampleAuditLogs());
    }

    public static ContainerBuilder RegisterSampleAuditLogs(this ContainerBuilder container)
    {
        // Registered as a single instance so the consumer and the GET endpoint share one store;
        // with a per-scope registration each message would fill its own collection, and the
        // endpoint would see none of it.
        container.RegisterType<SampleReceivedAuditLogs>().SingleInstance();
        // The decorator wraps whichever IMessageQueueConsumerService is registered, and that
        // service is passed in as its inner parameter.
        container.RegisterDecorator<SampleAuditLogConsumerService, IMessageQueueConsumerService>();
        return container;
    }

    public static void MapSampleAuditLogs(this WebApplication app)
    {
        app.MapPost("/auditlogs", async (IMessageBox messageBox, CancellationToken cancellationToken) =>
        {
            foreach (var item in CreateEvents())
                messageBox.PostMessage(Topics.AuditLog, EventTypes.Created, [item]);
            var result = await messageBox.Send(cancellationToken);
            // The response is built only after the wait, so MessagesProcessed is read after the
            // queue has finished with the batch.
            await result!.WaitForCompletion(cancellationToken);
            return new { sent = result.MessagesProcessed };
        });

        // The cast to object makes the JSON serializer write each event's runtime properties, not
        // only those of IAuditLogEvent.
        app.MapGet("/auditlogs", (SampleReceivedAuditLogs received) => received.All.Select(i => new { type = i.GetType().Name, item = (object)i }));
    }

    /// <summary>
    /// A check split into a new check (with an item), a created tax and an opened cash box.
    /// </summary>
    public static IReadOnlyList<IAuditLogEvent> CreateEvents()
    {
        // One outlet id is shared, so the split event, the check and the cash-box event all refer
        // to the same outlet.
        var outletId = Guid.NewGuid();
        var metadata = new AuditLogMetadata(Guid.NewGuid(), "Control unit AB", "CU-0001");
        var now = DateTime.UtcNow;
        var incremental = new Incremental(Guid.NewGuid(), 12, null, 7, null);
        var item = new CheckItem(Guid.NewGuid(), null!, new Quantity(2), new Quantity(1), new Unit("pcs", UnitTypes.Pieces),
            new Money(59.5m, CurrencyCode.SEK), "Mains", 2, null!, pricePerUnit: new Money(29.75m, CurrencyCode.SEK), addedAt: now);
        // The amounts agree: 53.12 plus 6.38 is 59.5, which is also twice the item's unit price of
        // 29.75.
        var check = new Check(Guid.NewGuid(), outletId, now, now, OrderFormats.EatIn, Guid.NewGuid(), 59.5m, 59.5m, 6.38m, 59.5m,
            53.12m, 0, 0, 59.5m, null, null!, null!, CurrencyCode.SEK, new SalesLocationInfo(Guid.NewGuid(), SalesLocationTypes.Table),
            Guid.NewGuid(), null, Guid.NewGuid(), null, null, false, null, null!, 2, [item], incremental);
        return
        [
            new CheckSplitAuditLogEvent(outletId, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), [check], [check.Id],
                new SalesLocationInfoWithName(Guid.NewGuid(), SalesLocationTypes.Table, "Table 4"), [item], metadata, now, now, incremental,
                CheckActionTypes.SplitCheck),
            new TaxCreatedAuditLogEvent(Guid.NewGuid(), Guid.NewGuid(), new TaxValue(12m), [outletId], metadata, now),
            new OpenCashboxAuditLogEvent(outletId, Guid.NewGuid(), "Till 1", Guid.NewGuid(), now, now.AddHours(1), true, metadata)
        ];
    }
}

/// <summary>
/// Reads audit-log envelopes back as their event type (the envelope's Type header) and hands every other
/// envelope to the service it decorates.
/// </summary>
public class SampleAuditLogConsumerService : IMessageQueueConsumerService
{
    /// <summary>
    /// Built once from every class in IAuditLogEvent's assembly that implements it, keyed by simple
    /// name; two such classes with the same name would make ToDictionary throw and fail type
    /// initialization.
    /// </summary>
    private static readonly Dictionary<string, Type> _eventTypes = typeof(IAuditLogEvent).Assembly.GetTypes()
        .Where(i => i.IsClass && typeof(IAuditLogEvent).IsAssignableFrom(i)).ToDictionary(i => i.Name);

    private readonly IMessageQueueConsumerService _inner;
    private readonly SampleReceivedAuditLogs _received;

    public SampleAuditLogConsumerService(IMessageQueueConsumerService inner, SampleReceivedAuditLogs received)
    {
        _inner = inner;
        _received = received;
    }

    public Task<bool> Handle(IEnvelope envelope, CancellationToken cancellationToken)
    {
        // Envelopes on other topics pass to the inner service unchanged.
        if (envelope.Topic != Topics.AuditLog)
            return _inner.Handle(envelope, cancellationToken);
        // An audit-log type name that matches no known class is reported as not handled, and the
        // inner service never sees it.
        if (!_eventTypes.TryGetValue(envelope.TypeName, out var type))
            return Task.FromResult(false);

        // GetData is generic but the type is known only at run time, so reflection closes it over
        // the looked-up type; the result is a collection because each event was posted as a list.
        var data = typeof(IEnvelope).GetMethod(nameof(IEnvelope.GetData))!.MakeGenericMethod(type).Invoke(envelope, null);
        foreach (IAuditLogEvent item in (System.Collections.IEnumerable)data!)
            _received.Add(item);
        return Task.FromResult(true);
    }

    /// <summary>
    /// Every envelope's job context comes from the inner service, audit-log ones included.
    /// </summary>
    public IMessageConsumeJobContext BuildMessageConsumeJobContext(IEnvelope envelope) => _inner.BuildMessageConsumeJobContext(envelope);
}

public class SampleReceivedAuditLogs
{
    /// <summary>
    /// A concurrent queue lets consumer threads add while request threads read; All takes a
    /// snapshot copy in arrival order.
    /// </summary>
    private readonly ConcurrentQueue<IAuditLogEvent> _events = new();

    public IReadOnlyCollection<IAuditLogEvent> All => _events.ToArray();

    public void Add(IAuditLogEvent item) => _events.Enqueue(item);
}
