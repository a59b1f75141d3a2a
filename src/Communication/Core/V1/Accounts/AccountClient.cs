/*
 * Converts account numbers to ids by calling a remote account service over gRPC. The constructor
 * fixes the call timeout once from configuration. ConvertAccountNumbers wraps its inputs in a
 * command, builds a code-first proxy on the channel inherited from BaseClient, and runs the call
 * inside the base error-handling wrapper. The call context comes from the correlation id provider,
 * the timeout and the cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0.Commands.Convert;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0.Commands;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts
{
    public class AccountClient : BaseClient, IAccountClient
    {
        private readonly TimeSpan _timeout;

        public AccountClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
        {
            // TimeOut is read as seconds, so a value of 30 gives a 30-second limit on the
            // conversion call.
            _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
        }

        /// <summary>
        /// Returns the wrapper's task without awaiting it here. A null list still reaches the
        /// service as an empty list, because the command constructor replaces it.
        /// </summary>
        public Task<ConvertAccountNumbersCommandResponse> ConvertAccountNumbers(
            Guid tenantId,
            List<string> accountNumbers,
            IXCorrelationIdProvider correlationIdProvider,
            CancellationToken cancellationToken)
        {
            var command = new ConvertAccountNumbersCommand(tenantId, accountNumbers);

            // A new proxy is built on each call; only the channel is shared.
            var accountService = GrpcClientFactory.CreateGrpcService<IAccountService>(_grpcChannel);

            return ExecuteWithErrorHandlingAsync(async () =>
            {
                return await accountService.ConvertNumbersToIdsAsync(
                    command,
                    GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
        }
    }
}
