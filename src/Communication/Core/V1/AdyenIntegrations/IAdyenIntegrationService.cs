/*
 * gRPC contract on the serving side for reading Adyen card details; its response type is the one
 * the client interface returns.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations.V0.Queries.CardDetail;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations;

[ServiceContract(Name = CoreConstants.Grpc.Services.AdyenIntegrations.AdyenIntegration_v1)]
public interface IAdyenIntegrationService
{
    /// <summary>
    /// Returns ValueTask, so each result must be awaited only once.
    /// </summary>
    ValueTask<CardDetailAdyenIntegrationQueryResponse> GetCardTokenAsync(CardDetailAdyenIntegrationQuery query
        , CallContext context = default);
}
