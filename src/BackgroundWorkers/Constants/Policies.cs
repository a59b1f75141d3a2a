/*
 * Holds the authorization policy name used when the background worker dashboard policy is
 * registered.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Constants;

public class Policies
{
    public const string BackgroundWorkerDashboardUser = "backgroundworkerdashboarduser";

}
