/*
 * Client call that sends a tenant's list of account-number strings to ConvertAccountNumbers, with
 * a correlation-id provider and a cancellation token last.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0.Commands.Convert;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts;

public interface IAccountClient
{
    Task<ConvertAccountNumbersCommandResponse> ConvertAccountNumbers(Guid tenantId, List<string> accountNumbers, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
