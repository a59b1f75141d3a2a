/*
 * Abstract base that fixes ResultType to Successful for its subtypes.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

public abstract class SuccessfulDto : BaseResponseDto
{
    public SuccessfulDto() : base(TryResultTypes.Successful)
    {
    }
}
