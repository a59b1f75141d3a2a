/*
 * Error-code Guids for print requests, marked with the ErrorCode attribute; PrinterNotPolling is
 * the only one.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints
{
    [ErrorCode]
    public static class StarCloudPrintErrorCodes
    {
        public static readonly Guid PrinterNotPolling = new Guid("5fd67f93-355e-4afd-a293-3229c9cfeb61");
    }
}
