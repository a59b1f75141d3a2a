// Stand-in for the back end's other micro-services (archive, card, core, integration, licence,
// notification, reservation, StarCloud, user and voucher services): one plain HTTP/2 gRPC server
// hosting every contract of src/Communication, each method answering from its request.
using System.Collections.Concurrent;
using System.Net;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using ProtoBuf.Grpc.Server;

namespace GrpcStandIn;

/// <summary>The headers a call arrived with, recorded for the tests.</summary>
public record SeenCall(string Path, string? Authorization, string? CorrelationId);

/// <summary>Every call the stand-in received, in order.</summary>
public class SeenCalls
{
    public ConcurrentQueue<SeenCall> Calls { get; } = new();
}

public static class GrpcStandInHost
{
    public const int DefaultPort = 5702;

    /// <summary>Builds the server on 127.0.0.1:port (0 picks a free port; read it from app.Urls after start).</summary>
    public static WebApplication Build(int port)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.Protocols = HttpProtocols.Http2));
        builder.Services.AddCodeFirstGrpc();
        builder.Services.AddSingleton<SeenCalls>();

        var app = builder.Build();
        var seen = app.Services.GetRequiredService<SeenCalls>();
        app.Use(async (context, next) =>
        {
            seen.Calls.Enqueue(new SeenCall(context.Request.Path, context.Request.Headers.Authorization.FirstOrDefault(),
                context.Request.Headers["X-Correlation-Id"].FirstOrDefault()));
            await next();
        });

        app.MapGrpcService<SaftEventService>();
        app.MapGrpcService<SkatteverketReportService>();
        app.MapGrpcService<BookingGiftCardService>();
        app.MapGrpcService<GiftCardService>();
        app.MapGrpcService<WalletService>();
        app.MapGrpcService<AccountService>();
        app.MapGrpcService<AdyenIntegrationService>();
        app.MapGrpcService<CuisineService>();
        app.MapGrpcService<ImageService>();
        app.MapGrpcService<CoreIntegrationService>();
        app.MapGrpcService<OutletClientService>();
        app.MapGrpcService<OutletService>();
        app.MapGrpcService<ReservationCheckoutService>();
        app.MapGrpcService<CheckService>();
        app.MapGrpcService<OrderService>();
        app.MapGrpcService<TenantService>();
        app.MapGrpcService<IntegrationService>();
        app.MapGrpcService<LicenseService>();
        app.MapGrpcService<SmsService>();
        app.MapGrpcService<NotificationService>();
        app.MapGrpcService<StarCloudPrintService>();
        app.MapGrpcService<CompanyService>();
        app.MapGrpcService<CustomerService>();
        app.MapGrpcService<TenantUserService>();
        app.MapGrpcService<VoucherBasesService>();
        return app;
    }

    public static Task Main(string[] args) => Build(DefaultPort).RunAsync();
}
