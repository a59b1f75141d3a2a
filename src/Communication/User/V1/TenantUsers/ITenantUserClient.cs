/*
 * Client-side abstraction for creating a user within a tenant, with permission and authentication
 * lists and an optional link to an integration.
 */
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands;
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers;

public interface ITenantUserClient
{
    /// <summary>
    /// integrationId and integrationType are both nullable, so a user can be requested without an
    /// integration link.
    /// </summary>
    Task<CreateTenantUserCommandResponse> CreateTenantUserAsync(Guid tenantId, string firstName, string lastName
        , string email, string password, string ssn, bool receiveBroadcastEmails, List<PermissionModel> permissions
        , List<AuthenticationModel> authentications, Guid? integrationId, IntegrationTypes? integrationType
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
