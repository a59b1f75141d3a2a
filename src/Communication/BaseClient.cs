/*
 * Base for code-first gRPC clients: the constructor opens one channel to the configured host,
 * GetCallContext builds per-call headers and a cancellation token, and
 * ExecuteWithErrorHandlingAsync runs a derived client's call and turns an RpcException into the
 * shared exception types. A derived client can pass the CallContext from GetCallContext into a
 * service call made inside ExecuteWithErrorHandlingAsync. The channel is reused for every call
 * until Dispose releases it.
 */
using System.Net;

using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Services;

using Grpc.Core;
using Grpc.Net.Client;

using Microsoft.Extensions.Options;

using Newtonsoft.Json;

using ProtoBuf.Grpc.Client;

using Serilog;

using CallContext = ProtoBuf.Grpc.CallContext;

namespace Weltetor.Wildcat.Shared.Communication
{
    public abstract class BaseClient : IDisposable
    {
        protected GrpcChannel _grpcChannel;
        private readonly BaseClientOptions _options;
        private readonly ILogger _logger;

        public BaseClient(IOptions<BaseClientOptions> options, ILogger logger)
        {
            if (options == null) { throw new ArgumentNullException(nameof(options)); }

            this._options = options?.Value;
            GrpcClientFactory.AllowUnencryptedHttp2 = true;
            _grpcChannel = GrpcChannel.ForAddress(_options.Host);
            _logger = logger;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The credentials are the Base64 of the ASCII string "user:password"; for example,
        /// UserName "a" and Password "b" give "Basic YTpi". The correlation header is added only
        /// when the provider has a value, and correlationIdProvider must not be null because its
        /// CorrelationId is always read. The returned token fires when either the timeout elapses
        /// or the caller's token is cancelled, whichever comes first.
        /// </summary>
        protected CallContext GetCallContext(IXCorrelationIdProvider correlationIdProvider, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var credentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes($"{_options.UserName}:{_options.Password}"));
            Metadata metadata = new Metadata();
            metadata.Add("Authorization", $"Basic {credentials}");
            if (correlationIdProvider.CorrelationId.HasValue)
            {
                metadata.Add("X-Correlation-Id", correlationIdProvider.CorrelationId.ToString());
            }

            var timeoutCancellationTokenSource = new CancellationTokenSource();
            timeoutCancellationTokenSource.CancelAfter(timeout);
            var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutCancellationTokenSource.Token, cancellationToken);
            CallOptions callOptions = new CallOptions(metadata, cancellationToken: linkedCancellationTokenSource.Token);
            return new CallContext(callOptions);
        }

        /// <summary>
        /// An RpcException goes to HandleRpcException, which throws a typed exception when the
        /// server sent an error trailer. Otherwise HandleRpcException only logs, and this method
        /// then throws RequestException with FailedDependency. An exception thrown inside a catch
        /// clause is not caught by the sibling clauses below, so those mapped exceptions leave this
        /// method without being logged here. A cancellation is logged as a warning and rethrown
        /// unchanged.
        /// </summary>
        protected async Task<T> ExecuteWithErrorHandlingAsync<T>(Func<Task<T>> call)
        {
            try
            {
                return await call();
            }
            catch (RpcException rpcEx)
            {
                HandleRpcException(rpcEx);
                throw new RequestException(HttpStatusCode.FailedDependency, rpcEx.Message);
            }
            catch (OperationCanceledException cancellationException)
            {
                _logger.Warning(cancellationException, "Call cancelled");
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error executing call");
                throw;
            }
        }

        /// <summary>
        /// Same handling as the generic overload, for calls that return no result.
        /// </summary>
        protected async Task ExecuteWithErrorHandlingAsync(Func<Task> call)
        {
            try
            {
                await call();
            }
            catch (RpcException rpcEx)
            {
                HandleRpcException(rpcEx);
                throw new RequestException(HttpStatusCode.FailedDependency, rpcEx.Message);
            }
            catch (OperationCanceledException cancellationException)
            {
                _logger.Warning(cancellationException, "Call cancelled");
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error executing call");
                throw;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _grpcChannel?.Dispose();
            }
        }

        /// <summary>
        /// Reads the trailer named applicationexception and parses its value as JSON into
        /// ExceptionModel. When that trailer is present every branch throws, and the status code
        /// picks the exception type: for example, InvalidArgument gives BadRequestException with
        /// ErrorCode, Message and AdditionalData, and Cancelled gives RequestException with status
        /// 499. Without the trailer this method only logs and returns.
        /// </summary>
        private void HandleRpcException(RpcException rpcException)
        {
            var exceptionTrailer = rpcException.Trailers.FirstOrDefault(m => m.Key == "applicationexception");
            if (exceptionTrailer != null)
            {
                var exceptionModel = JsonConvert.DeserializeObject<ExceptionModel>(exceptionTrailer.Value);
                switch (rpcException.StatusCode)
                {
                    case StatusCode.Cancelled:
                        throw new RequestException((HttpStatusCode)499, exceptionModel.Message);
                    case StatusCode.InvalidArgument:
                        throw new BadRequestException(exceptionModel.ErrorCode, exceptionModel.Message, exceptionModel.AdditionalData);
                    case StatusCode.Unauthenticated:
                        throw new UnauthorizedException(exceptionModel.Message);
                    case StatusCode.NotFound:
                        throw new NotFoundException(exceptionModel.ErrorCode, exceptionModel.Message);
                    case StatusCode.Unavailable:
                        throw new LockedException(exceptionModel.ObjectId, exceptionModel.ObjectType, exceptionModel.Timeout);
                    default:
                        throw new RequestException(HttpStatusCode.FailedDependency, exceptionModel.Message, exceptionModel);
                }
            }

            // The CancellationToken is cancelled so the RpcException is expected
            if (rpcException.StatusCode == StatusCode.Cancelled)
            {
                _logger.Warning(rpcException, "gRPC call cancelled");
                return;
            }

            _logger.Error(rpcException, "Error executing call");
        }
    }
}
