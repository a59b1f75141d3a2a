/*
 * Starts the sample service through SampleServiceFactory in each test, each time with its own
 * settings, and checks observability from the outside. It covers the /metrics text, spans seen by
 * an in-process ActivityListener, request monitoring tags, readiness and liveness around warm-up,
 * exception-to-response mapping, the exclude-logs header and the per-request context cache.
 * SpanListener gathers stopped activities and lets a test await the server span for one URL path.
 * LogCollector records the category and level of each log call. WarmupGate and GatedWarmupStep
 * hold warm-up until a test opens the gate. ObservabilityTestController throws whatever exception
 * a test stores in its static Next and keeps the last cached disposable, so the tests using it
 * rely on running one after another.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Weltetor.Wildcat.Shared.Cache.Services.ContextCache;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Warmup;
using Weltetor.Wildcat.Shared.Warmup.Extensions;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Observability;

/// <summary>
/// The observability jobs through the sample service's pipeline. One class, so the tests that read
/// process-wide state (the Prometheus registry, activity listeners) run one after another.
/// </summary>
public class ObservabilityTests
{
    [Fact]
    public async Task Metrics_endpoint_shows_a_counter_the_test_increased_and_skips_warmup_requests()
    {
        await using var factory = new SampleServiceFactory();
        var client = factory.CreateClient();
        var metrics = factory.Services.GetRequiredService<IMetricsManager>();
        // A counter with one label, outlet; increasing it by 3 for north must appear as a single
        // labelled sample of 3.
        metrics.InitializeCounter("observability_test_orders_total", "Orders counted by the metrics test", "outlet");
        metrics.Increase("observability_test_orders_total", 3, "north");

        var lookup = $"/lookup/{Guid.NewGuid()}";
        var warmup = new HttpRequestMessage(HttpMethod.Get, lookup);
        // A marked request counts as warm-up and must not enter the request histogram.
        WarmupRequestMarker.Mark(warmup);
        (await client.SendAsync(warmup)).EnsureSuccessStatusCode();
        // Counting from here, one plain and one marked lookup follow; only the plain one may raise
        // the count, so the expected total is before + 1.
        var before = LookupCount(await client.GetStringAsync("/metrics"));
        (await client.GetAsync(lookup)).EnsureSuccessStatusCode();
        (await client.SendAsync(Marked(lookup))).EnsureSuccessStatusCode();
        var text = await client.GetStringAsync("/metrics");

        Assert.Contains("observability_test_orders_total{outlet=\"north\"} 3", text);
        Assert.Equal(before + 1, LookupCount(text));

        static HttpRequestMessage Marked(string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            WarmupRequestMarker.Mark(request);
            return request;
        }

        // Sums the trailing number of every histogram count line for the lookup route template,
        // whatever its other labels; for example, lines ending in 2 and 1 give 3.
        static int LookupCount(string text) => text.Split('\n')
            .Where(l => l.StartsWith("http_request_duration_seconds_count{") && l.Contains("endpoint=\"/lookup/{id:guid}\""))
            .Sum(l => int.Parse(l[(l.LastIndexOf(' ') + 1)..]));
    }

    [Fact]
    public async Task Spans_of_a_request_and_its_mediator_call_reach_an_in_process_listener()
    {
        // Registered before the service starts, so the spans of the first request are caught.
        using var spans = new SpanListener();
        await using var factory = new SampleServiceFactory(b => b.UseSetting("Telemetry:Enabled", "true"));
        var client = factory.CreateClient();
        var path = $"/lookup/{Guid.NewGuid()}";

        (await client.GetAsync(path)).EnsureSuccessStatusCode();

        var server = await spans.Server(path);
        // The mediator span must share the server span's trace and be its direct child.
        var mediator = spans.All.Single(s => s.OperationName == "SampleLookupRequest" && s.TraceId == server.TraceId);
        Assert.Equal(server.SpanId, mediator.ParentSpanId);
        Assert.Equal("request", server.GetTagItem("weltetor.workload"));
        // Set by the request monitoring, read by the span enricher.
        Assert.Equal(true, server.GetTagItem("weltetor.logged"));
    }

    [Fact]
    public async Task Request_monitoring_logs_every_failure_and_samples_successes()
    {
        using var spans = new SpanListener();
        // A success sample rate of 0 logs no successful request, while failures are still logged.
        await using var factory = new SampleServiceFactory(b => b
            .UseSetting("Telemetry:Enabled", "true")
            .UseSetting("Telemetry:Sampling:Request:SuccessSampleRate", "0"));
        var client = factory.CreateClient();
        var success = $"/lookup/{Guid.NewGuid()}";
        // Does not match the guid-constrained route, so the request fails.
        var failure = $"/lookup/not-a-guid-{Guid.NewGuid()}";

        await client.GetAsync(success);
        await client.GetAsync(failure);

        // Only the failure carries weltetor.logged; the unlogged success has no tag at all rather
        // than false.
        Assert.Null((await spans.Server(success)).GetTagItem("weltetor.logged"));
        Assert.Equal(true, (await spans.Server(failure)).GetTagItem("weltetor.logged"));
    }

    [Fact]
    public async Task Readiness_is_503_until_warmup_finishes_then_200()
    {
        // The gate holds the warm-up step, so readiness can be observed both before and after
        // warm-up finishes.
        var gate = new WarmupGate();
        var logs = new LogCollector();
        await using var factory = new SampleServiceFactory(b => b
            .ConfigureLogging(l => l.AddProvider(logs))
            .ConfigureTestServices(s => s.AddSingleton(gate).AddWarmupStep<GatedWarmupStep>()));
        var client = factory.CreateClient();

        // While warm-up waits on the gate, readiness fails but liveness already answers.
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await client.GetAsync("/hc/ready")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/hc/live")).StatusCode);
        gate.Open.SetResult();
        // Completion resolves with the final warm-up status; the 20-second wait only bounds a hung
        // run.
        var status = await factory.Services.GetRequiredService<WarmupState>().Completion.WaitAsync(TimeSpan.FromSeconds(20));

        Assert.Equal(WarmupStatus.Completed, status);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/hc/ready")).StatusCode);
        // The failed readiness check was logged, demoted from Error to Warning.
        var checkLogs = logs.Entries.Where(e => e.Category.StartsWith("Microsoft.Extensions.Diagnostics.HealthChecks")).ToList();
        // The health-check logs hold a warning for the 503 but nothing at Error or above.
        Assert.Contains(checkLogs, e => e.Level == LogLevel.Warning);
        Assert.DoesNotContain(checkLogs, e => e.Level >= LogLevel.Error);
    }

    [Theory]
    [InlineData(true, HttpStatusCode.OK)]
    [InlineData(false, HttpStatusCode.ServiceUnavailable)]
    public async Task Warmup_that_times_out_is_ready_only_when_failing_open(bool failOpen, HttpStatusCode expected)
    {
        // A 0.2-second timeout with a gate that never opens forces TimedOut, so FailOpen alone
        // decides readiness.
        await using var factory = new SampleServiceFactory(b => b
            .UseSetting("Warmup:Timeout", "00:00:00.2")
            .UseSetting("Warmup:FailOpen", failOpen.ToString())
            .ConfigureTestServices(s => s.AddSingleton(new WarmupGate()).AddWarmupStep<GatedWarmupStep>()));
        var client = factory.CreateClient();

        var status = await factory.Services.GetRequiredService<WarmupState>().Completion.WaitAsync(TimeSpan.FromSeconds(20));

        Assert.Equal(WarmupStatus.TimedOut, status);
        Assert.Equal(expected, (await client.GetAsync("/hc/ready")).StatusCode);
    }

    [Fact]
    public async Task Exception_middleware_maps_each_exception_class_to_its_status_and_body()
    {
        // Fixed ids so the expected bodies can be written out in full.
        var code = Guid.Parse("11111111-2222-3333-4444-555555555555");
        var id = Guid.Parse("66666666-7777-8888-9999-000000000000");
        var generic = "{\"Message\":\"An unexpected error occurred.\"}";
        // Each row holds the exception to throw, the expected status and the exact JSON body;
        // cancellation maps to 499, and every 500 row returns the same generic message instead of
        // the exception's text.
        var cases = new (Exception Exception, int Status, string Body)[]
        {
            // Bad requests, also through subtypes and the older ValidationException.
            (new BadRequestException(code, "Bad input", new { Field = "name" }), 400, $"{{\"Message\":\"Bad input\",\"ErrorCode\":\"{code}\",\"AdditionalData\":{{\"Field\":\"name\"}}}}"),
            (new ExternalAuthorizationException(code, "Denied outside"), 400, $"{{\"Message\":\"Denied outside\",\"ErrorCode\":\"{code}\",\"AdditionalData\":null}}"),
            (new ValidationException(code, "Invalid"), 400, "{\"Message\":\"Invalid\"}"),
            // Status taken from the failed outbound request.
            (new RequestException(HttpStatusCode.Conflict, "Conflict upstream", new { Id = 7 }), 409, "{\"Message\":\"Conflict upstream\",\"ResponseObject\":{\"Id\":7}}"),
            (new LockedException(id, "Order", TimeSpan.FromSeconds(5)), 423, $"{{\"ObjectId\":\"{id}\",\"ObjectType\":\"Order\",\"Timeout\":\"00:00:05\"}}"),
            (new UnauthorizedException("Who are you"), 401, "{\"Message\":\"Who are you\"}"),
            (new ForbiddenException("Not yours"), 403, "{\"Message\":\"Not yours\"}"),
            (new NotFoundException(code, "Missing"), 404, $"{{\"Message\":\"Missing\",\"ErrorCode\":\"{code}\"}}"),
            (new NotFoundException<WarmupGate>(), 404, "{\"Message\":\"WarmupGate not found\"}"),
            (new OperationCanceledException("Gone"), 499, "{\"Message\":\"Gone\"}"),
            // Everything else is an unexpected error with a generic body.
            (new CustomException("Internal detail"), 500, generic),
            (new CacheException("Cache detail"), 500, generic),
            (new IntegrationRetryException(), 500, generic),
            (new PrintException("Paper jam", code), 500, generic),
            (new VersionException(new Version(2, 0), new Version(1, 0), "Old"), 500, generic),
        };
        await using var factory = new SampleServiceFactory(b => b.ConfigureTestServices(s =>
            s.AddControllers().AddApplicationPart(typeof(ObservabilityTestController).Assembly)));
        var client = factory.CreateClient();

        foreach (var (exception, status, body) in cases)
        {
            // Static hand-off to the controller; rows run one at a time, so each request throws
            // its own exception.
            ObservabilityTestController.Next = exception;
            var response = await client.GetAsync("/observability-test/throw");

            // The type name is in both tuples, so a failed assertion names the row that broke.
            Assert.Equal((exception.GetType().Name, status, body), (exception.GetType().Name, (int)response.StatusCode, await response.Content.ReadAsStringAsync()));
            Assert.Equal("application/json", response.Content.Headers.ContentType?.MediaType);
        }
    }

    [Fact]
    public async Task Exclude_logging_answers_403_on_a_wrong_key_and_passes_the_right_one()
    {
        await using var factory = new SampleServiceFactory();
        var client = factory.CreateClient();

        // A wrong key gets 403 with a fixed text body; the right key passes, and its response
        // exposes the correlation id header.
        var wrong = await client.SendAsync(WithKey("not-the-key"));
        var right = await client.SendAsync(WithKey("sample-exclude-logs-key"));

        Assert.Equal(HttpStatusCode.Forbidden, wrong.StatusCode);
        Assert.Equal("Exclude logging key validation failed.", await wrong.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, right.StatusCode);
        Assert.Contains("X-Correlation-Id", right.Headers.GetValues("Access-Control-Expose-Headers").Single());

        static HttpRequestMessage WithKey(string key)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/orders/v2");
            request.Headers.Add("excludelogs", key);
            return request;
        }
    }

    [Fact]
    public void Exclude_logging_without_a_configured_key_fails_at_startup()
    {
        // Uses the plain WebApplicationFactory with the key set empty; the host is built on the
        // first CreateClient, which is where the startup check throws.
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("LoggingOptions:ExcludeLogsKey", ""));

        var error = Assert.Throws<InvalidOperationException>(() => factory.CreateClient());
        Assert.Contains("LoggingOptions", error.Message);
    }

    [Fact]
    public async Task Handled_exception_becomes_an_unsuccessful_response_and_the_context_cache_is_disposed_after_the_request()
    {
        await using var factory = new SampleServiceFactory(b => b.ConfigureTestServices(s =>
            s.AddControllers().AddApplicationPart(typeof(ObservabilityTestController).Assembly)));
        var client = factory.CreateClient();

        // The lookup of Guid.Empty is handled inside the service: the answer is 200 with success
        // false and a message, not an error status.
        var notFound = await client.GetAsync($"/lookup/{Guid.Empty}");
        var cached = await client.GetAsync("/observability-test/cache");

        Assert.Equal(HttpStatusCode.OK, notFound.StatusCode);
        Assert.Equal("{\"success\":false,\"message\":\"Order not found\"}", await notFound.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, cached.StatusCode);
        // True now shows the context cache disposed its object once the request ended.
        Assert.True(ObservabilityTestController.LastCached!.Disposed);
    }
}

/// <summary>
/// Collects the spans of the sample service; a server span stops after the client has the response.
/// </summary>
public sealed class SpanListener : IDisposable
{
    /// <summary>
    /// One completion per URL path, created on first use by either the test or the stopped span, so
    /// it doesn't matter which comes first.
    /// </summary>
    private readonly ConcurrentDictionary<string, TaskCompletionSource<Activity>> _servers = new();
    private readonly ActivityListener _listener;

    public SpanListener()
    {
        // Listens to the sample's own source and to ASP.NET Core, and records every activity with
        // full data.
        _listener = new ActivityListener
        {
            ShouldListenTo = source => source.Name is "Wildcat.sample-service" or "Microsoft.AspNetCore",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllDataAndRecorded,
            ActivityStopped = span =>
            {
                All.Enqueue(span);
                // Only server spans with a url.path tag complete a waiter; TrySetResult ignores
                // any later span for the same path.
                if (span.Kind == ActivityKind.Server && span.GetTagItem("url.path") is string path)
                    Completion(path).TrySetResult(span);
            }
        };
        ActivitySource.AddActivityListener(_listener);
    }

    public ConcurrentQueue<Activity> All { get; } = new();

    /// <summary>
    /// Waits at most 10 seconds, because the server span stops only after the client already has
    /// the response.
    /// </summary>
    public Task<Activity> Server(string path) => Completion(path).Task.WaitAsync(TimeSpan.FromSeconds(10));

    public void Dispose() => _listener.Dispose();

    /// <summary>
    /// RunContinuationsAsynchronously keeps the awaiting test off the listener's callback thread.
    /// </summary>
    private TaskCompletionSource<Activity> Completion(string path) =>
        _servers.GetOrAdd(path, _ => new TaskCompletionSource<Activity>(TaskCreationOptions.RunContinuationsAsynchronously));
}

/// <summary>
/// Logger provider that keeps only the category and level of each entry.
/// </summary>
public sealed class LogCollector : ILoggerProvider
{
    public ConcurrentQueue<(string Category, LogLevel Level)> Entries { get; } = new();

    public ILogger CreateLogger(string categoryName) => new Collector(this, categoryName);

    public void Dispose()
    {
    }

    private sealed class Collector(LogCollector owner, string category) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        /// <summary>
        /// Enabled for every level, so no entry is filtered out before Log.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) =>
            owner.Entries.Enqueue((category, logLevel));
    }
}

public class WarmupGate
{
    /// <summary>
    /// Continuations run asynchronously, so opening the gate does not run warm-up on the test's
    /// thread.
    /// </summary>
    public TaskCompletionSource Open { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
}

public class GatedWarmupStep(WarmupGate gate) : IWarmupStep
{
    public string Name => "Gate";

    /// <summary>
    /// Finishes when the gate opens, or ends with cancellation once warm-up's token fires.
    /// </summary>
    public Task RunAsync(IServiceProvider services, CancellationToken cancellationToken) => gate.Open.Task.WaitAsync(cancellationToken);
}

[ApiController]
[Route("observability-test")]
public class ObservabilityTestController : ControllerBase
{
    /// <summary>
    /// Set by the test before each request; static because a new controller is made for each
    /// request.
    /// </summary>
    public static Exception? Next;
    public static TrackedDisposable? LastCached;

    [HttpGet("throw")]
    public IActionResult Throw() => throw Next!;

    [HttpGet("cache")]
    public IActionResult Cache([FromServices] IContextCache cache)
    {
        LastCached = new TrackedDisposable();
        // Stored in the request's context cache, which the test expects to dispose it when the
        // request ends.
        cache.AddCachedObject(Guid.NewGuid(), "tracked", new CacheObject<TrackedDisposable>(LastCached));
        return Ok(LastCached.Disposed);
    }
}

public class TrackedDisposable : IDisposable
{
    public bool Disposed { get; private set; }

    public void Dispose() => Disposed = true;
}
