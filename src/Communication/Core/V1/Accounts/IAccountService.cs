/*
 * gRPC contract, served code-first by protobuf-net.Grpc, that converts a batch of account numbers
 * into ids.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0.Commands.Convert;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts;

[ServiceContract(Name = CoreConstants.Grpc.Services.Accounts.Account_v1)]
public interface IAccountService
{
    /// <summary>
    /// Takes one command message plus an optional CallContext, the single-request shape
    /// protobuf-net.Grpc needs.
    /// </summary>
    ValueTask<ConvertAccountNumbersCommandResponse> ConvertNumbersToIdsAsync(ConvertAccountNumbersCommand command
        , CallContext context = default);
}
