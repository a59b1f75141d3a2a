/*
 * Lists the queue names that background jobs use and checks a name against them. The valid names
 * are gathered by reflection from the class's public static fields.
 */
using System.Reflection;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public static class BackgroundWorkerQueues
{
    public const string Default = "default";

    public const string Api = "api";
    public const string ApiLongRunning = "api-long-running";
    public const string ApiShortRunning = "api-short-running";

    public const string MessageQueue = "message-queue";
    public const string RecurringJobs = "recurring-jobs";
    public const string CriticalRecurringJobs = "critical-recurring-jobs";
    public const string CriticalScheduledJobs = "critical-scheduled-jobs";
    public const string IntegrationEvents = "integration-events";
    public const string IntegrationEventsLowPriority = "integration-events-low-prio";

    /// <summary>
    /// Built once when the type is first used, so any new public constant becomes valid without
    /// more code. IsValid compares case-sensitively, so "Default" does not match "default".
    /// </summary>
    private static readonly List<string> _fields =
        typeof(BackgroundWorkerQueues)
        .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
        .Select(f => f.GetValue(null).ToString()!)
        .ToList();

    public static bool IsValid(string queueName)
    {
        return _fields.Contains(queueName);
    }
}
