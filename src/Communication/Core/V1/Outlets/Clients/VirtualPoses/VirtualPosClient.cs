/*
 * Sends the assign-license command to the outlet service over code-first gRPC. The timeout is read
 * once from options at construction. Each call builds the command and creates a client proxy on
 * the channel held by the base class. It then runs the call inside the base class error wrapper,
 * with a call context built from the correlation id provider, the timeout and the cancellation
 * token.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients.VirtualPoses.V0.Commands.AssignLicense;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients.VirtualPoses;

public class VirtualPosClient : BaseClient, IVirtualPosClient
{
    private readonly TimeSpan _timeout;

    public VirtualPosClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // TimeOut is read as seconds, so a configured value of 30 gives each call a 30-second
        // limit.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task AssignLicenseCommandAsync(Guid licenseId, Guid virtualPosId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new AssignLicenseCommand(licenseId, virtualPosId);
        var outletInternal = GrpcClientFactory.CreateGrpcService<IOutletClientService>(_grpcChannel);
        await ExecuteWithErrorHandlingAsync(async () =>
        {
            await outletInternal.AssignLicenseCommandAsync(command, GetCallContext(correlationIdProvider,_timeout, cancellationToken));
        });
    }
}
