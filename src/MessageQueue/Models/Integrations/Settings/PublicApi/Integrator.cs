/*
 * Holds the name and email of an integrator.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.PublicApi;

public class Integrator
{
    public string Name { get; set; }
    public string Email { get; set; }
}
