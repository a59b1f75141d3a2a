/*
 * Client-side abstraction for creating customers, assigning a customer to a guest group within a
 * tenant, and listing customer details of a tenant page by page.
 */
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.AssignGuestGroup;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.DetailListByTenant;
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers;

public interface ICustomerClient
{
    /// <summary>
    /// createAuthentication is a required flag passed with the create call; saleSourceId is
    /// optional.
    /// </summary>
    Task<CreateCustomerCommandResponse> CreateCustomerAsync(string firstName, string lastName, string email
        , string languageCode, string telephoneNumber, Guid? saleSourceId, bool createAuthentication
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    Task<AssignCustomerGuestGroupCommandResponse> AssignCustomerGuestGroupAsync(Guid tenantId, Guid customerId, Guid guestGroupId
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    /// <summary>
    /// offset comes before limit here, the reverse of the order client's paging parameters.
    /// </summary>
    Task<DetailListCustomersByTenantIdQueryResponse> DetailListCustomersByTenantIdAsync(Guid tenantId, int offset, int limit
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
