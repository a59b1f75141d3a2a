// Stand-in for the Hangfire.Throttling package: semaphores, mutexes and sliding windows that keep background jobs
// from starting while a limit is reached. Limits and holders are kept in the job storage (hashes and sets), so every
// server that shares the storage sees them; a job over a limit is rescheduled or deleted as its ThrottlingAction says.
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage;

namespace Hangfire.Throttling
{
    public enum ThrottlingAction
    {
        RetryJob,
        DeleteJob
    }

    public sealed class SemaphoreOptions
    {
        public SemaphoreOptions(int limit, string? description)
        {
            Limit = limit;
            Description = description;
        }

        public int Limit { get; }
        public string? Description { get; }
    }

    public sealed class SlidingWindowOptions
    {
        public SlidingWindowOptions(int limit, TimeSpan interval, int buckets, string? description)
        {
            Limit = limit;
            Interval = interval;
            Buckets = buckets;
            Description = description;
        }

        public int Limit { get; }
        public TimeSpan Interval { get; }
        public int Buckets { get; }
        public string? Description { get; }
    }

    /// <summary>
    /// Defines semaphores and sliding windows in the storage; jobs name them by id.
    /// </summary>
    public class ThrottlingManager
    {
        private readonly JobStorage _storage;

        public ThrottlingManager() : this(JobStorage.Current)
        {
        }

        public ThrottlingManager(JobStorage storage)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        public void AddOrUpdateSemaphore(string id, SemaphoreOptions options)
        {
            using var connection = _storage.GetConnection();
            connection.SetRangeInHash(ThrottlingKeys.Semaphore(id), new Dictionary<string, string>
            {
                ["Limit"] = options.Limit.ToString(),
                ["Description"] = options.Description ?? string.Empty
            });
        }

        public void AddOrUpdateSlidingWindow(string id, SlidingWindowOptions options)
        {
            using var connection = _storage.GetConnection();
            connection.SetRangeInHash(ThrottlingKeys.Window(id), new Dictionary<string, string>
            {
                ["Limit"] = options.Limit.ToString(),
                ["Interval"] = options.Interval.Ticks.ToString(),
                ["Buckets"] = options.Buckets.ToString(),
                ["Description"] = options.Description ?? string.Empty
            });
        }
    }

    /// <summary>
    /// Limits the job to the semaphore's count of jobs processing at once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class SemaphoreAttribute : JobFilterAttribute
    {
        public SemaphoreAttribute(string resource) => Resource = resource;
        public string Resource { get; }
    }

    /// <summary>
    /// Lets one job with this mutex id process at a time; needs no definition.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class MutexAttribute : JobFilterAttribute
    {
        public MutexAttribute(string resource) => Resource = resource;
        public string Resource { get; }
    }

    /// <summary>
    /// Lets at most the window's limit of jobs start within its interval.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class SlidingWindowAttribute : JobFilterAttribute
    {
        public SlidingWindowAttribute(string resource) => Resource = resource;
        public string Resource { get; }
    }

    /// <summary>
    /// What happens to this job when a limit is reached, and the delay before it is tried again.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class ThrottlingAttribute : JobFilterAttribute
    {
        public ThrottlingAttribute(ThrottlingAction throttlingAction, int minimumRetryDelayInSeconds)
        {
            ThrottlingAction = throttlingAction;
            MinimumRetryDelay = TimeSpan.FromSeconds(minimumRetryDelayInSeconds);
        }

        public ThrottlingAction ThrottlingAction { get; }
        public TimeSpan MinimumRetryDelay { get; }
    }

    internal static class ThrottlingKeys
    {
        public static string Semaphore(string id) => "throttling:semaphore:" + id;
        public static string Window(string id) => "throttling:window:" + id;
        public static string Holders(string resource) => "throttling:" + resource + ":holders";
        public static string Lock(string resource) => "throttling:" + resource + ":lock";
    }

    /// <summary>
    /// The global filter: acquires every limit a job names when it is elected to Processing, and frees its semaphore
    /// and mutex places as soon as any other state is applied to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class ThrottlingFilter : JobFilterAttribute, IElectStateFilter, IApplyStateFilter
    {
        internal static ThrottlingAction DefaultAction = ThrottlingAction.RetryJob;
        internal static TimeSpan MinimumRetryDelay = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(30);

        public void OnStateElection(ElectStateContext context)
        {
            if (context.CandidateState is not ProcessingState || context.BackgroundJob.Job == null)
                return;

            var filters = JobFilterProviders.Providers.GetFilters(context.BackgroundJob.Job).Select(f => f.Instance).ToList();
            var limits = Limits(filters);
            if (limits.Count == 0)
                return;

            var jobId = context.BackgroundJob.Id;
            var connection = context.Connection;
            var locks = new List<IDisposable>();
            try
            {
                // Fixed order, so two jobs naming the same limits never wait on each other's locks.
                foreach (var limit in limits.OrderBy(l => l.Resource, StringComparer.Ordinal))
                    locks.Add(connection.AcquireDistributedLock(ThrottlingKeys.Lock(limit.Resource), LockTimeout));

                var now = DateTime.UtcNow;
                var adds = new List<(string Key, string Value)>();
                var removes = new List<(string Key, string Value)>();

                foreach (var (resource, kind, id) in limits)
                {
                    if (kind == "window")
                    {
                        var window = connection.GetAllEntriesFromHash(ThrottlingKeys.Window(id));
                        if (window == null || !window.TryGetValue("Limit", out var windowLimit))
                        {
                            context.CandidateState = new FailedState(new InvalidOperationException($"Sliding window '{id}' is not defined."));
                            return;
                        }

                        var interval = TimeSpan.FromTicks(long.Parse(window["Interval"]));
                        var buckets = Math.Max(1, int.Parse(window.GetValueOrDefault("Buckets") ?? "1"));
                        var bucketTicks = Math.Max(1, interval.Ticks / buckets);
                        var live = 0;

                        // An entry is "ticks|jobId"; it counts while its bucket lies inside the window.
                        foreach (var entry in connection.GetAllItemsFromSet(ThrottlingKeys.Holders(resource)))
                        {
                            var ticks = long.Parse(entry.Split('|')[0]);
                            if (ticks - ticks % bucketTicks + interval.Ticks > now.Ticks)
                                live++;
                            else
                                removes.Add((ThrottlingKeys.Holders(resource), entry));
                        }

                        if (live >= int.Parse(windowLimit))
                        {
                            Throttle(context, filters, $"Sliding window '{id}' limit reached");
                            return;
                        }

                        adds.Add((ThrottlingKeys.Holders(resource), now.Ticks + "|" + jobId));
                        continue;
                    }

                    var maxCount = 1;
                    if (kind == "semaphore")
                    {
                        var semaphore = connection.GetAllEntriesFromHash(ThrottlingKeys.Semaphore(id));
                        if (semaphore == null || !semaphore.TryGetValue("Limit", out var semaphoreLimit))
                        {
                            context.CandidateState = new FailedState(new InvalidOperationException($"Semaphore '{id}' is not defined."));
                            return;
                        }

                        maxCount = int.Parse(semaphoreLimit);
                    }

                    var holders = connection.GetAllItemsFromSet(ThrottlingKeys.Holders(resource));
                    if (holders.Contains(jobId))
                        continue;

                    if (holders.Count >= maxCount)
                    {
                        Throttle(context, filters, $"{(kind == "mutex" ? "Mutex" : "Semaphore")} '{id}' limit reached");
                        return;
                    }

                    adds.Add((ThrottlingKeys.Holders(resource), jobId));
                }

                // Committed at once, under the locks, so the next job's check sees these places taken.
                using var transaction = connection.CreateWriteTransaction();
                foreach (var (key, value) in removes)
                    transaction.RemoveFromSet(key, value);
                foreach (var (key, value) in adds)
                    transaction.AddToSet(key, value);
                transaction.Commit();
            }
            finally
            {
                foreach (var @lock in Enumerable.Reverse(locks))
                    @lock.Dispose();
            }
        }

        public void OnStateApplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
        {
            if (context.NewState is ProcessingState || context.BackgroundJob.Job == null)
                return;

            foreach (var (resource, kind, _) in Limits(JobFilterProviders.Providers.GetFilters(context.BackgroundJob.Job).Select(f => f.Instance)))
            {
                if (kind != "window")
                    transaction.RemoveFromSet(ThrottlingKeys.Holders(resource), context.BackgroundJob.Id);
            }
        }

        public void OnStateUnapplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
        {
        }

        private static List<(string Resource, string Kind, string Id)> Limits(IEnumerable<object> filters)
        {
            var limits = new List<(string, string, string)>();
            foreach (var filter in filters)
            {
                switch (filter)
                {
                    case SemaphoreAttribute s: limits.Add(("semaphore:" + s.Resource, "semaphore", s.Resource)); break;
                    case MutexAttribute m: limits.Add(("mutex:" + m.Resource, "mutex", m.Resource)); break;
                    case SlidingWindowAttribute w: limits.Add(("window:" + w.Resource, "window", w.Resource)); break;
                }
            }

            return limits.Distinct().ToList();
        }

        private static void Throttle(ElectStateContext context, IEnumerable<object> filters, string reason)
        {
            var throttling = filters.OfType<ThrottlingAttribute>().LastOrDefault();
            var action = throttling?.ThrottlingAction ?? DefaultAction;
            var delay = throttling != null && throttling.MinimumRetryDelay > MinimumRetryDelay ? throttling.MinimumRetryDelay : MinimumRetryDelay;

            context.CandidateState = action == ThrottlingAction.DeleteJob
                ? new DeletedState { Reason = reason }
                : new ScheduledState(delay) { Reason = reason };
        }
    }
}

namespace Hangfire
{
    using Hangfire.Common;
    using Hangfire.Throttling;

    public static class ThrottlingGlobalConfigurationExtensions
    {
        /// <summary>
        /// Adds the throttling filter and the provider of the jobs' limits; a job over a limit gets the action its
        /// ThrottlingAttribute names (or this default) and waits at least minimumRetryDelay.
        /// </summary>
        public static IGlobalConfiguration UseThrottling(this IGlobalConfiguration configuration, IJobFilterProvider filterProvider,
            ThrottlingAction defaultAction, TimeSpan minimumRetryDelay)
        {
            ThrottlingFilter.DefaultAction = defaultAction;
            ThrottlingFilter.MinimumRetryDelay = minimumRetryDelay;

            // The global collections are process-wide: a second configuration adds nothing twice.
            if (!JobFilterProviders.Providers.Any(p => p.GetType() == filterProvider.GetType()))
                configuration.UseFilterProvider(filterProvider);
            if (!GlobalJobFilters.Filters.Any(f => f.Instance is ThrottlingFilter))
                configuration.UseFilter(new ThrottlingFilter());

            return configuration;
        }
    }
}
