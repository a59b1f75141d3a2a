/*
 * Client-side abstraction for assigning a license, given by id, to a virtual POS, given by id; the
 * task carries no result.
 */
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients.VirtualPoses;

public interface IVirtualPosClient
{
    Task AssignLicenseCommandAsync(Guid licenseId, Guid virtualPosId
        , IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);
}
