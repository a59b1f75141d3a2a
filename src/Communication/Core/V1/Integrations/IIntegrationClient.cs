/*
 * Client-side abstraction that pushes accounting mappings for one outlet to an integration of the
 * given type: ways of payment, product groups, taxes and fees.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations;

public interface IIntegrationClient
{
    /// <summary>
    /// Returns no payload; completion of the task is the only result.
    /// </summary>
    Task UpdateAccountingDetailsAsync(IntegrationTypes type, Guid tenantId, Guid outletId
        , List<AccountSettingWayOfPaymentModel> wayOfPayments, List<AccountSettingModel> productGroups
        , List<AccountSettingModel> taxes, List<AccountSettingModel> fees, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);
}
