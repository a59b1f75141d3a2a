/*
 * Drives the sample service's background-job endpoints over HTTP through the shared fixture and
 * checks the outcome through job results, job statuses, captured log events and the metrics page.
 * Most tests post to an endpoint, read a job id from the JSON reply, then wait in fixture.Result
 * until that job reads Succeeded, and compare fields of its result such as Note, ScopeId,
 * CorrelationId, StartedAt and EndedAt. Run order is proven by comparing one job's StartedAt with
 * another's EndedAt, not by timing the test itself. All tests of the collection share one host, so
 * the awaiting-gauge test reads a baseline before counting its own continuation. The
 * batch-delegate test calls IBackgroundWorker from the host's services directly.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SampleService;
using Serilog.Events;
using Weltetor.Wildcat.Shared.BackgroundWorkers;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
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
        // A fresh GUID per run, so a matching CorrelationId can only have come from this request's
        // query string.
        var correlationId = Guid.NewGuid().ToString();
        // The second job gets no correlation id; it is used only for the ScopeId comparison below.
        var first = await fixture.Result((await fixture.Post($"/background-jobs/echo?note=one&correlationId={correlationId}")).Value<string>("jobId")!);
        var second = await fixture.Result((await fixture.Post("/background-jobs/echo?note=two")).Value<string>("jobId")!);

        Assert.Equal(correlationId, first.Value<string>("CorrelationId"));
        // Different ScopeId values show that each job ran in a dependency scope of its own, not a
        // shared one.
        Assert.NotEqual(first.Value<string>("ScopeId"), second.Value<string>("ScopeId"));
    }

    [Fact]
    public async Task ScheduledJob_WaitsItsDelayAndContinuationAndParametersFollowIt()
    {
        // The 2-second delay keeps the job Scheduled long enough for the three status reads below
        // to see it before it runs.
        var jobId = (await fixture.Post("/background-jobs/echo?note=later&delaySeconds=2")).Value<string>("jobId")!;
        // The continuation is attached while its parent is still scheduled, so it reads Awaiting
        // until the parent finishes.
        var continuationId = (await fixture.Post($"/background-jobs/{jobId}/continuation?note=after")).Value<string>("jobId")!;
        (await fixture.Client.PutAsync($"/background-jobs/{jobId}/parameters/Origin?value=test", null)).EnsureSuccessStatusCode();

        Assert.Equal("Scheduled", JObject.Parse(await fixture.Client.GetStringAsync("/background-jobs/" + jobId)).Value<string>("status"));
        Assert.Equal("Awaiting", JObject.Parse(await fixture.Client.GetStringAsync("/background-jobs/" + continuationId)).Value<string>("status"));
        Assert.Equal("test", JObject.Parse(await fixture.Client.GetStringAsync($"/background-jobs/{jobId}/parameters/Origin")).Value<string>("value"));

        var job = await fixture.Result(jobId);
        var continuation = await fixture.Result(continuationId);
        // Greater-or-equal allows both timestamps to fall on the same tick.
        Assert.True(continuation.Value<DateTime>("StartedAt") >= job.Value<DateTime>("EndedAt"));
    }

    [Fact]
    public async Task QueuedJobs_AreSentTogether()
    {
        // Both notes go in one request, and the reply carries one job id per note.
        var jobIds = (await fixture.Post("/background-jobs/queued?note=a&note=b"))["jobIds"]!.Values<string>().ToList();

        // Task.WhenAll keeps the order of its inputs, so the notes are compared in job-id order
        // whatever order the jobs finish in.
        Assert.Equal(["a", "b"], await Task.WhenAll(jobIds.Select(async id => (await fixture.Result(id!)).Value<string>("Note")!)));
    }

    [Fact]
    public async Task ApiJobWithAClientId_ReportsItsStatuses()
    {
        // A fresh client id keeps this test's log events apart from any others in the shared log
        // queue.
        var clientId = Guid.NewGuid().ToString();
        var request = new HttpRequestMessage(HttpMethod.Post, "/background-jobs/api?note=status");
        request.Headers.Add("clientid", clientId);
        // A hand-built request is needed here because fixture.Post cannot add the clientid header.
        var jobId = JObject.Parse(await (await fixture.Client.SendAsync(request)).EnsureSuccessStatusCode().Content.ReadAsStringAsync()).Value<string>("jobId")!;
        await fixture.Result(jobId);

        // Succeeded goes out once the job's new state is applied, just after the job reads as succeeded.
        List<string> Statuses() => fixture.Logs
            .Where(e => e.Properties.TryGetValue("BackgroundJobId", out var id) && id.ToString() == $"\"{jobId}\"" && e.Properties["ClientId"].ToString() == clientId)
            .Select(e => e.Properties["BackgroundWorkerStatus"].ToString()).ToList();
        // Waits up to 50 times 100 ms, about 5 seconds, for two statuses, since Succeeded can be
        // logged after the job already reads as succeeded; the filter compares rendered property
        // values, where a string keeps its quotes.
        for (var i = 0; i < 50 && Statuses().Count < 2; i++)
            await Task.Delay(100);

        // Exactly these two, in this order, so no status was logged twice or left out.
        Assert.Equal(["Processing", "Succeeded"], Statuses());
        // Checks all captured logs, not just this job's, for an error-level failure to send a
        // status.
        Assert.DoesNotContain(fixture.Logs, e => e.Level >= LogEventLevel.Error && e.MessageTemplate.Text.StartsWith("Could not send worker status"));
    }

    [Fact]
    public async Task ApiJob_TurnsABadRequestIntoItsErrorResponse()
    {
        var done = await fixture.Result((await fixture.Post("/background-jobs/api?note=ok")).Value<string>("jobId")!);
        // The job for note=fail still reaches Succeeded, which is why Result can wait for it; its
        // result carries the error message instead of a note.
        var refused = await fixture.Result((await fixture.Post("/background-jobs/api?note=fail")).Value<string>("jobId")!);

        Assert.Equal("ok", done.Value<string>("Note"));
        Assert.Equal("The sample API job was asked to fail.", refused.Value<string>("Message"));
    }

    [Fact]
    public async Task UnknownJob_IsReportedNotFound()
    {
        // A random GUID matches no job; GetStringAsync would throw on an error status code, so the
        // endpoint must answer with success and a NotFound status.
        Assert.Equal("NotFound", JObject.Parse(await fixture.Client.GetStringAsync("/background-jobs/" + Guid.NewGuid())).Value<string>("status"));
    }

    [Fact]
    public async Task SemaphoreOfOne_KeepsTwoJobsFromOverlapping()
    {
        // count=2 enqueues two jobs under a semaphore of one; the results are sorted by StartedAt,
        // so it does not matter which job the reply lists first.
        var jobIds = (await fixture.Post("/background-jobs/throttled?kind=semaphore&count=2"))["jobIds"]!.Values<string>().ToList();
        var runs = (await Task.WhenAll(jobIds.Select(id => fixture.Result(id!)))).OrderBy(r => r.Value<DateTime>("StartedAt")).ToList();

        // The later job starting no earlier than the first one ended shows that the two never ran
        // at once.
        Assert.True(runs[1].Value<DateTime>("StartedAt") >= runs[0].Value<DateTime>("EndedAt"));
    }

    [Fact]
    public async Task BatchContinuation_RunsAfterAllItsJobs()
    {
        // The reply holds the three item job ids and, separately, the continuationId.
        var batch = await fixture.Post("/background-jobs/batches?items=3");
        var items = await Task.WhenAll(batch["jobIds"]!.Values<string>().Select(id => fixture.Result(id!)));
        var continuation = await fixture.Result(batch.Value<string>("continuationId")!);

        // Checked against each item, so the continuation must start after the latest-ending one.
        Assert.All(items, item => Assert.True(continuation.Value<DateTime>("StartedAt") >= item.Value<DateTime>("EndedAt")));
        // Notes in job-id order show the items are numbered from 1 and listed in the order they
        // were enqueued.
        Assert.Equal(["item 1", "item 2", "item 3"], items.Select(i => i.Value<string>("Note")));
    }

    [Fact]
    public async Task Batch_TakesADelegateDeclaringTheBatchInfoInterface()
    {
        var worker = fixture.Services.GetRequiredService<IBackgroundWorker>();
        // The explicit cast fixes the delegate type, with IBatchBackgroundJobInfo as its second
        // parameter, which is the shape this test checks the batch methods accept.
        var item = (Func<int, IBatchBackgroundJobInfo, Task<SampleJobResult>>)BatchItem;

        // The returned batch id is what ContinueBatchWith needs to chain the next batch.
        var (batchId, jobIds) = worker.EnqueueBatch([1, 2], item, "batch", new SampleBatchJobInfo());
        // The follow-up batch of item 3 is chained to batchId with OnlyOnSucceededState; only its
        // job ids are kept.
        var next = worker.ContinueBatchWith(batchId, BackgroundJobBatchContinuationOptions.OnlyOnSucceededState, [3], item, "next", new SampleBatchJobInfo()).jobIds;
        var items = await Task.WhenAll(jobIds.Concat(next).Select(id => fixture.Result(id)));

        Assert.Equal(["item 1", "item 2", "item 3"], items.Select(i => i.Value<string>("Note")));
    }

    [Fact]
    public async Task Dashboard_AnswersOnlyTheDashboardUser()
    {
        // No credentials gives 401, a wrong user and password 403, and only the dashboard user's
        // own pair 200.
        Assert.Equal(HttpStatusCode.Unauthorized, await Dashboard(null));
        Assert.Equal(HttpStatusCode.Forbidden, await Dashboard("dashboard:dashboard-password"));
        Assert.Equal(HttpStatusCode.OK, await Dashboard("Dashboard-User:dashboard-jobs-password"));
    }

    [Fact]
    public async Task Scrape_ReadsTheHangfireGaugesAndTheRunnersCounters()
    {
        // Running one job first gives the success counter a series labelled SampleJobInfo, so that
        // line appears in the scrape.
        await fixture.Result((await fixture.Post("/background-jobs/echo?note=counted")).Value<string>("jobId")!);
        var metrics = await fixture.Client.GetStringAsync("/metrics");

        // An exact text match, so both the gauge name and its value must agree.
        Assert.Contains("hangfire_current_workers 5", metrics);
        Assert.Contains("hangfire_background_jobs_success_count{background_job=\"SampleJobInfo\"}", metrics);
    }

    [Fact]
    public async Task WaitingContinuation_ShowsInTheAwaitingGaugeAndOnTheDashboard()
    {
        var before = await AwaitingGauge();
        // The 60-second delay keeps the parent scheduled, so the continuation is still awaiting
        // when the gauge is read again.
        var jobId = (await fixture.Post("/background-jobs/echo?note=a&delaySeconds=60")).Value<string>("jobId")!;
        await fixture.Post($"/background-jobs/{jobId}/continuation?note=b");

        Assert.Equal(before + 1, await AwaitingGauge());
        Assert.Equal(HttpStatusCode.OK, await Dashboard("Dashboard-User:dashboard-jobs-password", "/hangfire/jobs/awaiting"));
    }

    /// <summary>
    /// Returns an already finished task; the batch tests check only the note, "item " plus the
    /// number, so 3 gives "item 3".
    /// </summary>
    public static Task<SampleJobResult> BatchItem(int item, IBatchBackgroundJobInfo info) =>
        Task.FromResult(new SampleJobResult("item " + item, null, Guid.Empty, DateTime.UtcNow, DateTime.UtcNow));

    /// <summary>
    /// Picks the one metrics line starting with the gauge name and a space, which keeps longer
    /// names with that prefix out, and parses the text after the space; Single throws if the line
    /// is missing or repeated.
    /// </summary>
    private async Task<int> AwaitingGauge() =>
        int.Parse((await fixture.Client.GetStringAsync("/metrics")).Split('\n').Single(l => l.StartsWith("hangfire_current_awaiting ")).Split(' ')[1]);

    private async Task<HttpStatusCode> Dashboard(string? credentials, string path = "/hangfire")
    {
        // Basic credentials are user:password encoded as UTF-8 bytes and then Base64; null sends
        // no Authorization header at all, which is the 401 case.
        using var request = new HttpRequestMessage(HttpMethod.Get, path);
        if (credentials != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
        return (await fixture.Client.SendAsync(request)).StatusCode;
    }
}
