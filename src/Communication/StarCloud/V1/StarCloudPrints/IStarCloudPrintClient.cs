/*
 * Client-side abstraction for sending a batch of print models to one printer of an outlet through
 * the StarCloud print service.
 */
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0;
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints;

public interface IStarCloudPrintClient
{
    Task<CreateStarCloudPrintCommandResponse> CreateStarCloudPrintAsync(Guid outletId, Guid printerId, List<PrintModel> prints
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    /// <summary>
    /// Extended overload adding requirePolledWithin and timeout, both nullable; the correlation
    /// provider sits between them, so argument order differs from the short overload.
    /// </summary>
    Task<CreateStarCloudPrintCommandResponse> CreateStarCloudPrintAsync(Guid outletId, Guid printerId, List<PrintModel> prints
        , TimeSpan? requirePolledWithin, IXCorrelationIdProvider correlationIdProvider, TimeSpan? timeout
        , CancellationToken cancellationToken);
}
