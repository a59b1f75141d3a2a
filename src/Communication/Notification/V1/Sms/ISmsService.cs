/*
 * gRPC contract that sends an SMS from one command and returns the same response type as the
 * client abstraction.
 */
using Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms.V0.Commands.Send;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms;

[ServiceContract(Name = CoreConstants.Grpc.Services.Notification.Notification_v1)]
public interface ISmsService
{
    ValueTask<SendSmsCommandResponse> SendSmsAsync(SendSmsCommand command, CallContext context = default);
}
