/*
 * Base Redis settings: an address, with SSL off and no password unless configured.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions;

public abstract class RedisConnectionOptions
{
    public string Address { get; set; }
    public bool UseSSL { get; set; } = false;
    public string Password { get; set; } = null;
}
