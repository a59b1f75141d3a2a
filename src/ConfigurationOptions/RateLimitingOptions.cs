/*
 * Rate-limiting settings: permit and queue limits, queue order and a Version value.
 */
using System.Threading.RateLimiting;

namespace Weltetor.Wildcat.Shared.ConfigurationOptions
{
    public class RateLimitingOptions
    {
        public int PermitLimit { get; set; }
        public int MenuTreePermitLimit { get; set; }
        public int QueueLimit { get; set; }
        public QueueProcessingOrder QueueProcessingOrder { get; set; }
        public Version PosVersion { get; set; }
    }
}
