/*
 * Policy name string for the background worker dashboard user.
 */
namespace Weltetor.Wildcat.Shared.Constants;

public class BackgroundWorkerPolicies
{
    public const string BackgroundWorkerDashboardUser = "backgroundworkerdashboarduser";
}
