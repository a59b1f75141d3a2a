using System.Collections.Concurrent;
using Autofac;
using Hangfire;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using StackExchange.Redis;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Filters;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.BackgroundJobs;

/// <summary>
/// Hangfire's configuration (storage, activator, filters) is process-wide, so the background-job tests run alone,
/// after the parallel ones, on one sample-service host with its own key prefix on the local Redis.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class BackgroundJobsCollection : ICollectionFixture<BackgroundJobsFixture>
{
    public const string Name = "Background jobs";
}

public class BackgroundJobsFixture : SampleServiceFactory
{
    private readonly string _serviceName = "sample-service-jobs-" + Guid.NewGuid().ToString("N")[..8];

    public BackgroundJobsFixture()
    {
        // Filters left by earlier hosts of the sample would call into their disposed containers.
        foreach (var filter in GlobalJobFilters.Filters.Where(f => f.Instance is HangfireJobInterceptorFilter).ToList())
            GlobalJobFilters.Filters.Remove(filter.Instance);

        Client = CreateClient();
    }

    public HttpClient Client { get; }

    /// <summary>What the service logged.</summary>
    public ConcurrentQueue<LogEvent> Logs { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("ServiceName", _serviceName);

    protected override IHost CreateHost(IHostBuilder builder)
    {
        builder.ConfigureContainer<ContainerBuilder>(container =>
            container.RegisterInstance(new LoggerConfiguration().WriteTo.Sink(new LogSink(Logs)).CreateLogger()).As<Serilog.ILogger>());
        return base.CreateHost(builder);
    }

    private sealed class LogSink(ConcurrentQueue<LogEvent> logs) : ILogEventSink
    {
        public void Emit(LogEvent logEvent) => logs.Enqueue(logEvent);
    }

    public async Task<JObject> Post(string path) => JObject.Parse(await (await Client.PostAsync(path, null)).EnsureSuccessStatusCode().Content.ReadAsStringAsync());

    /// <summary>
    /// Polls the job until it has succeeded and returns its result.
    /// </summary>
    public async Task<JObject> Result(string jobId)
    {
        for (var i = 0; i < 150; i++)
        {
            var job = JObject.Parse(await Client.GetStringAsync("/background-jobs/" + jobId));
            if (job.Value<string>("status") == "Succeeded")
                return (JObject)job["result"]!;
            await Task.Delay(200);
        }

        throw new TimeoutException($"Job {jobId} did not succeed.");
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        using var redis = ConnectionMultiplexer.Connect("127.0.0.1:6379");
        var server = redis.GetServer("127.0.0.1:6379");
        foreach (var key in server.Keys(pattern: "*:" + _serviceName + ":*"))
            redis.GetDatabase().KeyDelete(key);
    }
}
