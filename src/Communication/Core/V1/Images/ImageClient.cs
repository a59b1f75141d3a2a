/*
 * Implements IImageClient by forwarding a caller-built image query to a remote image service over
 * gRPC. Unlike the account and integration clients, it does not build the request itself: the
 * query object is passed through unchanged. The general TimeOut setting, read as seconds, limits
 * the call, which runs inside the base error-handling wrapper.
 */
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Services;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images
{
    public class ImageClient : BaseClient,IImageClient
    {
        private readonly TimeSpan _timeout;
        public ImageClient(IOptions<ClientOptions> options, ILogger logger) : base(options,logger)

        {
            _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
        }
        /// <summary>
        /// A new proxy is built on each call, and the query is passed on without any check.
        /// </summary>
        public async Task<DetailEntityImagesQueryResponse> GetEntityImageDetailsAsync(DetailEntityImagesQuery query, IXCorrelationIdProvider correlationIdProvider,CancellationToken cancellationToken)
        {
            var imageService = GrpcClientFactory.CreateGrpcService<IImageService>(_grpcChannel);
            return await ExecuteWithErrorHandlingAsync(async () =>
            {
                return await imageService.GetEntityImageDetailsAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
        }
    }
}
