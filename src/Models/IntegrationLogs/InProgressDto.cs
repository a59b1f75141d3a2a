/*
 * Response with no fields of its own; its ResultType is always Pending.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

[ProtoContract]
public class InProgressDto : BaseResponseDto
{
    public InProgressDto() : base(TryResultTypes.Pending)
    {
    }
}
