/*
 * Response whose result type is always set to TryResultTypes.Pending when constructed.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

public class PendingDto : BaseResponseDto
{
    public PendingDto() : base(TryResultTypes.Pending)
    {
    }
}
