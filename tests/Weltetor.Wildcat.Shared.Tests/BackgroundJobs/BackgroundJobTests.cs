using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.BackgroundJobs;

/// <summary>
/// The background jobs as the sample service joins them: worker, server and runners on the local Redis, throttling,
/// batches, dashboard and metrics.
/// </summary>
[Collection(BackgroundJobsCollection.Name)]
public class BackgroundJobTests(BackgroundJobsFixture fixture)
{
    [Fact]
    public async Task EnqueuedJob_RunsInItsOwnScopeWithItsCorrelationId()
    {
        var correlationId = Guid.NewGuid().ToString();
        var first = await fixture.Result((await fixture.Post($"/background-jobs/echo?note=one&correlationId={correlationId}")).Value<string>("jobId")!);
        var second = await fixture.Result((await fixture.Post("/background-jobs/echo?note=two")).Value<string>("jobId")!);

        Assert.Equal(correlationId, first.Value<string>("correlationId"));
        Assert.NotEqual(first.Value<string>("scopeId"), second.Value<string>("scopeId"));
    }

    [Fact]
    public async Task ScheduledJob_WaitsItsDelayAndContinuationAndParametersFollowIt()
    {
        var jobId = (await fixture.Post("/background-jobs/echo?note=later&delaySeconds=2")).Value<string>("jobId")!;
        var continuationId = (await fixture.Post($"/background-jobs/{jobId}/continuation?note=after")).Value<string>("jobId")!;
        (await fixture.Client.PutAsync($"/background-jobs/{jobId}/parameters/Origin?value=test", null)).EnsureSuccessStatusCode();

        Assert.Equal("Scheduled", JObject.Parse(await fixture.Client.GetStringAsync("/background-jobs/" + jobId)).Value<string>("status"));
        Assert.Equal("Awaiting", JObject.Parse(await fixture.Client.GetStringAsync("/background-jobs/" + continuationId)).Value<string>("status"));
        Assert.Equal("test", JObject.Parse(await fixture.Client.GetStringAsync($"/background-jobs/{jobId}/parameters/Origin")).Value<string>("value"));

        var job = await fixture.Result(jobId);
        var continuation = await fixture.Result(continuationId);
        Assert.True(continuation.Value<DateTime>("startedAt") >= job.Value<DateTime>("endedAt"));
    }

    [Fact]
    public async Task QueuedJobs_AreSentTogether()
    {
        var jobIds = (await fixture.Post("/background-jobs/queued?note=a&note=b"))["jobIds"]!.Values<string>().ToList();

        Assert.Equal(["a", "b"], await Task.WhenAll(jobIds.Select(async id => (await fixture.Result(id!)).Value<string>("note")!)));
    }

    [Fact]
    public async Task UnknownJob_IsReportedNotFound()
    {
        Assert.Equal("NotFound", JObject.Parse(await fixture.Client.GetStringAsync("/background-jobs/" + Guid.NewGuid())).Value<string>("status"));
    }

    [Fact]
    public async Task SemaphoreOfOne_KeepsTwoJobsFromOverlapping()
    {
        var jobIds = (await fixture.Post("/background-jobs/throttled?kind=semaphore&count=2"))["jobIds"]!.Values<string>().ToList();
        var runs = (await Task.WhenAll(jobIds.Select(id => fixture.Result(id!)))).OrderBy(r => r.Value<DateTime>("startedAt")).ToList();

        Assert.True(runs[1].Value<DateTime>("startedAt") >= runs[0].Value<DateTime>("endedAt"));
    }

    [Fact]
    public async Task BatchContinuation_RunsAfterAllItsJobs()
    {
        var batch = await fixture.Post("/background-jobs/batches?items=3");
        var items = await Task.WhenAll(batch["jobIds"]!.Values<string>().Select(id => fixture.Result(id!)));
        var continuation = await fixture.Result(batch.Value<string>("continuationId")!);

        Assert.All(items, item => Assert.True(continuation.Value<DateTime>("startedAt") >= item.Value<DateTime>("endedAt")));
        Assert.Equal(["item 1", "item 2", "item 3"], items.Select(i => i.Value<string>("note")));
    }

    [Fact]
    public async Task Dashboard_AnswersOnlyTheDashboardUser()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, await Dashboard(null));
        Assert.Equal(HttpStatusCode.Forbidden, await Dashboard("dashboard:dashboard-password"));
        Assert.Equal(HttpStatusCode.OK, await Dashboard("Dashboard-User:dashboard-jobs-password"));
    }

    [Fact]
    public async Task Scrape_ReadsTheHangfireGauges()
    {
        var metrics = await fixture.Client.GetStringAsync("/background-jobs/metrics");

        Assert.Contains("hangfire_current_workers 5", metrics);
        Assert.Contains("hangfire_current_recurring", metrics);
    }

    private async Task<HttpStatusCode> Dashboard(string? credentials)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "/hangfire");
        if (credentials != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
        return (await fixture.Client.SendAsync(request)).StatusCode;
    }
}
