/*
 * CuisineClient is pointed at an in-process gRPC server that throws whatever exception the test
 * has set, so the tests can check how the client turns remote failures into application
 * exceptions. Each test sets the server's Failure, and sometimes its Delay, before it calls. The
 * server is a class fixture, so that state is shared by every test in the class and carries from
 * one test to the next. The theory sends status codes with an "applicationexception" trailer
 * holding a JSON ExceptionModel. The facts cover a plain RpcException and a client-side timeout.
 */
using System.Net;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Server;
using Weltetor.Wildcat.Shared.Communication;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines.V0.Queries.Lookup;
using Weltetor.Wildcat.Shared.Exceptions;
using Xunit;
using static Weltetor.Wildcat.Shared.Tests.Communication.GrpcStandInFixture;

namespace Weltetor.Wildcat.Shared.Tests.Communication;

/// <summary>A cuisine service that fails the way it is told to, so BaseClient's error rules can be seen.</summary>
public sealed class FailingServer : IAsyncLifetime, ICuisineService
{
    private WebApplication _app = null!;
    public string Url { get; private set; } = null!;
    /// <summary>
    /// This is evaluated on each call, so every request gets a fresh exception built from the
    /// test's current settings.
    /// </summary>
    public Func<Exception?> Failure { get; set; } = () => null;
    public TimeSpan Delay { get; set; }

    public async ValueTask<LookupCuisinesQueryResponse> LookupAsync(LookupCuisinesQuery query, CallContext context = default)
    {
        await Task.Delay(Delay);
        // When Failure returns null, throwing null raises a NullReferenceException. The timeout
        // test depends on the client giving up during Delay, before this line runs.
        throw Failure()!;
    }

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateBuilder();
        // Port 0 lets the OS pick a free loopback port. HTTP/2 alone is needed because gRPC runs
        // without TLS here.
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0, l => l.Protocols = HttpProtocols.Http2));
        builder.Services.AddCodeFirstGrpc();
        // This registers this exact instance, so the mapped service that handles calls is the
        // fixture whose Failure and Delay the tests change.
        builder.Services.AddSingleton(this);
        _app = builder.Build();
        _app.MapGrpcService<FailingServer>();
        await _app.StartAsync();
        // Read after StartAsync so the URL carries the port that was actually bound.
        Url = _app.Urls.First();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();
}

public class BaseClientTests(FailingServer server) : IClassFixture<FailingServer>
{
    /// <summary>
    /// A new client is built per call, so each test's timeOut reaches the options. The timeout test
    /// passes 0.3 against a server Delay of 5 seconds.
    /// </summary>
    private Task<LookupCuisinesQueryResponse> Call(double timeOut = 10)
        => new CuisineClient(Options<Weltetor.Wildcat.Shared.Communication.Core.ClientOptions>(server.Url, timeOut), Logger)
            .LookupAsync(new[] { Guid.NewGuid() }, Correlation(Guid.NewGuid()), default);

    /// <summary>
    /// The model is sent as JSON in a metadata entry. When the server throws this, the entry
    /// reaches the client as a trailer that it can read back.
    /// </summary>
    private static RpcException Failure(StatusCode code, ExceptionModel model)
        => new(new Status(code, "remote failure"), new Metadata { { "applicationexception", JsonConvert.SerializeObject(model) } });

    /// <summary>
    /// Cancelled and Internal have no dedicated exception, so both map to RequestException. They
    /// are told apart by ResponseCode, asserted below.
    /// </summary>
    [Theory]
    [InlineData(StatusCode.InvalidArgument, typeof(BadRequestException))]
    [InlineData(StatusCode.Unauthenticated, typeof(UnauthorizedException))]
    [InlineData(StatusCode.NotFound, typeof(NotFoundException))]
    [InlineData(StatusCode.Unavailable, typeof(LockedException))]
    [InlineData(StatusCode.Cancelled, typeof(RequestException))]
    [InlineData(StatusCode.Internal, typeof(RequestException))]
    public async Task The_application_trailer_is_mapped_by_status(StatusCode code, Type expected)
    {
        // Every field is filled, so each exception type below can check the fields it copies from
        // the trailer.
        var model = new ExceptionModel { ErrorCode = Guid.NewGuid(), Message = "Card is blocked", ObjectId = Guid.NewGuid(), ObjectType = "Check", Timeout = TimeSpan.FromSeconds(5) };
        server.Failure = () => Failure(code, model);
        // ThrowsAnyAsync catches whatever is thrown, and IsType then requires the exact type
        // rather than a derived one.
        var thrown = await Assert.ThrowsAnyAsync<Exception>(() => Call());
        Assert.IsType(expected, thrown);
        switch (thrown)
        {
            case BadRequestException e: Assert.Equal((model.ErrorCode, model.Message), (e.ErrorCode, e.Message)); break;
            case NotFoundException e: Assert.Equal(model.ErrorCode, e.ErrorCode); break;
            case LockedException e: Assert.Equal((model.ObjectId, model.ObjectType), (e.ObjectId, e.ObjectType)); break;
            // 499 for a cancelled call, 424 (Failed Dependency) for Internal.
            case RequestException e: Assert.Equal(code == StatusCode.Cancelled ? 499 : 424, (int)e.ResponseCode); break;
            case UnauthorizedException e: Assert.Equal(model.Message, e.Message); break;
        }
    }

    [Fact]
    public async Task A_failure_without_the_trailer_is_a_failed_dependency()
    {
        // No applicationexception trailer here, so the client has only the status to work from.
        // Its detail text must still appear in the message.
        server.Failure = () => new RpcException(new Status(StatusCode.Internal, "database down"));
        var thrown = await Assert.ThrowsAsync<RequestException>(() => Call());
        Assert.Equal(HttpStatusCode.FailedDependency, thrown.ResponseCode);
        Assert.Contains("database down", thrown.Message);
    }

    [Fact]
    public async Task The_timeout_from_the_options_cancels_the_call_as_a_failed_dependency()
    {
        server.Delay = TimeSpan.FromSeconds(5);
        // Failure returns null, so the server would only throw after the 5-second delay.
        server.Failure = () => null;
        try
        {
            var started = DateTime.UtcNow;
            var thrown = await Assert.ThrowsAsync<RequestException>(() => Call(timeOut: 0.3));
            Assert.Equal(HttpStatusCode.FailedDependency, thrown.ResponseCode);
            // Finishing well under 3 seconds shows the 0.3-second option ended the call, not the
            // server.
            Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(3));
        }
        finally
        {
            // Delay is restored even when an assertion fails, so later tests on the shared server
            // are not held up.
            server.Delay = TimeSpan.Zero;
        }
    }
}
