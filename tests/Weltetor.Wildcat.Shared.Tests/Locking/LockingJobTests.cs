/*
 * The sample service's lock endpoints are run twice: once through the TCP lock manager against a
 * local LockManagerServer, and once in memory. A first request holds a lock for 1500 ms. While it
 * waits, the test polls the lock's status, sees a second request refused, and then sees the lock
 * freed once the holder's response arrives.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;
using Weltetor.Wildcat.Stubs.LockManagerServer;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Locking;

/// <summary>
/// The sample service's locking endpoints, with the TCP lock manager (against the stand-in server) and in memory.
/// </summary>
[Collection("In-process locks")]
public class LockingJobTests
{
    /// <summary>
    /// Outcome and Status are local records matching the JSON the endpoints return.
    /// </summary>
    private record Outcome(bool Taken);
    private record Status(bool IsLocked, string? Reason);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task A_held_lock_is_refused_to_a_second_request_and_freed_after(bool inMemory)
    {
        // Port 0 lets the OS choose the port, and the sample is pointed at server.Port.
        await using var server = new LockManagerServer(IPAddress.Loopback, 0, "sample", "sample");
        server.Start();
        await using var factory = new SampleServiceFactory(b => b
            .UseSetting("Lockmanager:Port", server.Port.ToString())
            .UseSetting("Lockmanager:InMemory", inMemory.ToString()));
        var client = factory.CreateClient();
        if (!inMemory)
            await factory.Services.GetRequiredService<TcpConnectionManager>().WaitForConnection(true, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
        var id = Guid.NewGuid();

        // This is left unawaited so the hold runs while the test polls and tries for the lock
        // again.
        var holder = client.PostAsync($"/locks/{id}?holdMs=1500&reason=job", null);
        var status = await client.GetFromJsonAsync<Status>($"/locks/{id}");
        // The status is polled up to 50 more times, because the holder's request may not have
        // taken the lock yet.
        for (var i = 0; i < 50 && !status!.IsLocked; i++)
            status = await client.GetFromJsonAsync<Status>($"/locks/{id}");

        Assert.True(status!.IsLocked);
        var second = await (await client.PostAsync($"/locks/{id}", null)).Content.ReadFromJsonAsync<Outcome>();
        Assert.False(second!.Taken);
        Assert.True((await (await holder).Content.ReadFromJsonAsync<Outcome>())!.Taken);
        // The lock is already free when the holder's response has arrived, so the endpoint
        // releases it before replying.
        Assert.False((await client.GetFromJsonAsync<Status>($"/locks/{id}"))!.IsLocked);
    }
}
