/*
 * Looks up cuisine names by id through a code-first gRPC service, using the base client's channel
 * and a timeout read in seconds from the options.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines.V0.Queries.Lookup;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines;

public sealed class CuisineClient : BaseClient, ICuisineClient
{
    private readonly TimeSpan _timeout;
    public CuisineClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public Task<LookupCuisinesQueryResponse> LookupAsync(Guid[] cuisineIds, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The service proxy is created from the shared channel on every lookup, not once in the
        // constructor.
        var service = _grpcChannel.CreateGrpcService<ICuisineService>();

        var source = ExecuteWithErrorHandlingAsync(async () =>
            await service.LookupAsync(new LookupCuisinesQuery(cuisineIds),
                GetCallContext(correlationIdProvider, _timeout, cancellationToken)));

        return source;
    }
}
