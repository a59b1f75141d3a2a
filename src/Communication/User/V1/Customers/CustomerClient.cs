/*
 * Wraps customer operations as calls on a code-first gRPC service. Each method packs its arguments
 * into a protobuf command or query object. It then creates an ICustomerService proxy from the
 * channel inherited from BaseClient and passes the inherited ExecuteWithErrorHandlingAsync a
 * lambda that makes the remote call. Every call uses the one timeout read from ClientOptions in
 * the constructor, together with the caller's correlation id provider and cancellation token.
 */
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.AssignGuestGroup;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.DetailListByTenant;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers;

public class CustomerClient : BaseClient, ICustomerClient
{
    /// <summary>
    /// Per-call deadline shared by all three operations. It is read once in the constructor, so it
    /// stays fixed for the life of the instance.
    /// </summary>
    private readonly TimeSpan _timeout;

    public CustomerClient(
        IOptions<ClientOptions> options,
        ILogger logger)
        : base(options, logger)
    {
        // TimeOut is taken as a number of seconds. A configured value of 30 gives a span of
        // 00:00:30, which is then passed to every GetCallContext call.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task<CreateCustomerCommandResponse> CreateCustomerAsync(
        string firstName,
        string lastName,
        string email,
        string languageCode,
        string telephoneNumber,
        Guid? saleSourceId,
        bool createAuthentication,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new CreateCustomerCommand(
            firstName: firstName,
            lastName: lastName,
            email: email,
            languageCode: languageCode,
            telephoneNumber: telephoneNumber,
            saleSourceId: saleSourceId,
            createAuthentication: createAuthentication);

        // A proxy for the code-first service interface is created from the shared channel on each
        // call rather than held in a field.
        var customerService = _grpcChannel.CreateGrpcService<ICustomerService>();
        return await this.ExecuteWithErrorHandlingAsync<CreateCustomerCommandResponse>(
            async () =>
            {
                return await customerService.CreateCustomerAsync(
                    command: command,
                    context: GetCallContext(
                        correlationIdProvider: correlationIdProvider,
                        timeout: _timeout,
                        cancellationToken: cancellationToken));
            });
    }

    public async Task<AssignCustomerGuestGroupCommandResponse> AssignCustomerGuestGroupAsync(
       Guid tenantId,
       Guid customerId,
       Guid guestGroupId,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken)
    {
        var command = new AssignCustomerGuestGroupCommand(
            tenantId: tenantId,
            customerId: customerId,
            guestGroupId: guestGroupId);

        var customerService = _grpcChannel.CreateGrpcService<ICustomerService>();
        return await this.ExecuteWithErrorHandlingAsync<AssignCustomerGuestGroupCommandResponse>(
            async () =>
            {
                return await customerService.AssignCustomerGuestGroupAsync(
                    command: command,
                    context: GetCallContext(
                        correlationIdProvider: correlationIdProvider,
                        timeout: _timeout,
                        cancellationToken: cancellationToken));
            });
    }

    public async Task<DetailListCustomersByTenantIdQueryResponse> DetailListCustomersByTenantIdAsync(
        Guid tenantId,
        int offset,
        int limit,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Offset and limit are passed into the query as given. With offset 40 and limit 20, the
        // query carries both numbers unchanged to the service.
        var query = new DetailListCustomersByTenantIdQuery(
            tenantId: tenantId,
            offset: offset,
            limit: limit);

        var customerService = _grpcChannel.CreateGrpcService<ICustomerService>();
        return await this.ExecuteWithErrorHandlingAsync<DetailListCustomersByTenantIdQueryResponse>(
            async () =>
            {
                return await customerService.DetailListCustomersByTenantIdAsync(
                    query: query,
                    context: GetCallContext(
                        correlationIdProvider: correlationIdProvider,
                        timeout: _timeout,
                        cancellationToken: cancellationToken));
            });
    }
}
