/*
 * Client for creating tenant users over gRPC. The constructor converts the configured TimeOut into
 * a TimeSpan once, and every call reuses it. CreateTenantUserAsync packs its arguments into a
 * CreateTenantUserCommand. It then builds a code-first service proxy from the inherited
 * _grpcChannel and sends the command inside the base class's ExecuteWithErrorHandlingAsync
 * wrapper. The call context for each request is built from the caller's correlation-id provider,
 * the stored timeout and the cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using TenantUserPermissionModel = Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.PermissionModel;
using TenantUserAuthenticationModel = Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.AuthenticationModel;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers
{
    public class TenantUserClient : BaseClient, ITenantUserClient
    {
        private readonly TimeSpan _timeout;

        public TenantUserClient(
            IOptions<ClientOptions> options,
            ILogger logger
        ) : base(options, logger)
        {
            // The option is taken as seconds: a TimeOut of 30 becomes a 30-second TimeSpan,
            // computed once here rather than on each request.
            _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
        }

        /// <summary>
        /// Arguments go into the command unchanged and in the same order; nothing here validates or
        /// trims them.
        /// </summary>
        public async Task<CreateTenantUserCommandResponse> CreateTenantUserAsync(
            Guid tenantId,
            string firstName,
            string lastName,
            string email,
            string password,
            string ssn,
            bool receiveBroadcastEmails,
            List<TenantUserPermissionModel> permissions,
            List<TenantUserAuthenticationModel> authentications,
            Guid? integrationId,
            IntegrationTypes? integrationType,
            IXCorrelationIdProvider correlationIdProvider,
            CancellationToken cancellationToken = default
        )
        {
            var command = new CreateTenantUserCommand
            (
                tenantId,
                firstName,
                lastName,
                email,
                password,
                ssn,
                receiveBroadcastEmails,
                permissions,
                authentications,
                integrationId,
                integrationType
            );

            // A fresh proxy is made per call from the shared channel, so the method holds no
            // per-request state between calls.
            var tenantUserService = _grpcChannel.CreateGrpcService<ITenantUserService>();
            return await ExecuteWithErrorHandlingAsync(async () =>
                {
                    // The await sits inside the lambda so that failures of the remote call surface
                    // within the error-handling wrapper instead of escaping it.
                    return await tenantUserService.CreateTenantUserAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
                }
            );
        }
    }
}
