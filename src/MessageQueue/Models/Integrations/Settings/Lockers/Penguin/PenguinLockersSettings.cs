/*
 * Holds a single API key for the Penguin lockers integration.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Lockers.Penguin;

public class PenguinLockersSettings
{
    public string ApiKey { get; set; }
}
