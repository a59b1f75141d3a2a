/*
 * Holds fixed GUID error codes, here the one for missing required properties.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Models
{
    [ErrorCode()]
    public class ErrorCodes
    {
        public static readonly Guid MissingRequiredProperties = new Guid("a22e53e2-c616-4338-b72d-8b6d2e2334ca");
    }
}
