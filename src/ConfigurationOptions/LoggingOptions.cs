/*
 * Logging settings that count as valid only when ExcludeLogsKey is neither null nor empty.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions
{
    public class LoggingOptions : IConfigOptions
    {
        public string ExcludeLogsKey { get; set; }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(ExcludeLogsKey);
        }
    }
}
