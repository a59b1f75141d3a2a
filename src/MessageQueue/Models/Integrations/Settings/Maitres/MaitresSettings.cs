/*
 * Holds the secret key string for the Maitres integration.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Maitres;

public class MaitresSettings
{
    public string SecretKey { get; set; }
}
