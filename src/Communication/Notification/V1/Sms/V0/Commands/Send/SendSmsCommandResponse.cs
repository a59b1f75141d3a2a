/*
 * Reply to SendSmsCommand carrying a single Success flag under tag 1, with a private constructor
 * for deserialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms.V0.Commands.Send;

[ProtoContract]
public class SendSmsCommandResponse
{
    public SendSmsCommandResponse(bool success)
    {
        Success = success;
    }

    private SendSmsCommandResponse()
    {
    }

    [ProtoMember(1)]
    public bool Success { get; }
}
