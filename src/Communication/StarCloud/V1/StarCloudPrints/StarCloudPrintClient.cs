/*
 * Sends print jobs over gRPC. The short overload forwards to the full one with no polling
 * requirement and no timeout override. The full one rounds the polling window up to whole seconds
 * and builds a CreateStarCloudPrintCommand. It then creates an IStarCloudPrintService proxy on the
 * BaseClient channel and calls it through ExecuteWithErrorHandlingAsync.
 */
using Microsoft.Extensions.Options;
using Serilog;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints
{
    public class StarCloudPrintClient : BaseClient, IStarCloudPrintClient
    {
        private readonly TimeSpan _timeout;

        public StarCloudPrintClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
        {
            // The default deadline is a constant 60 seconds. Options.TimeOut is not read here; the
            // options go only to the base constructor.
            _timeout = TimeSpan.FromSeconds(60);
        }

        /// <summary>
        /// Passes null for both requirePolledWithin and timeout, so no polling window is sent and
        /// the 60-second default applies.
        /// </summary>
        public Task<CreateStarCloudPrintCommandResponse> CreateStarCloudPrintAsync(Guid outletId, Guid printerId, List<PrintModel> prints, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
            => CreateStarCloudPrintAsync(outletId, printerId, prints, null, correlationIdProvider, null, cancellationToken);

        public async Task<CreateStarCloudPrintCommandResponse> CreateStarCloudPrintAsync(Guid outletId, Guid printerId, List<PrintModel> prints, TimeSpan? requirePolledWithin, IXCorrelationIdProvider correlationIdProvider, TimeSpan? timeout, CancellationToken cancellationToken)
        {
            // Rounds up, so a window of 1.2 s becomes 2 and 500 ms becomes 1. A null window stays
            // null and is sent as no requirement.
            int? requirePolledWithinSeconds = requirePolledWithin.HasValue
                ? (int)Math.Ceiling(requirePolledWithin.Value.TotalSeconds)
                : null;

            var command = new CreateStarCloudPrintCommand(outletId, printerId, prints, requirePolledWithinSeconds);
            var starCloudPrintService = _grpcChannel.CreateGrpcService<IStarCloudPrintService>();

            return await ExecuteWithErrorHandlingAsync(async () =>
            {
                // A per-call timeout replaces the 60-second default; for example, passing 10 s
                // gives this call a 10-second deadline.
                return await starCloudPrintService.CreateStarCloudPrintAsync(command, GetCallContext(correlationIdProvider, timeout ?? _timeout, cancellationToken));
            });
        }
    }
}
