// Stand-in for the Hangfire.Pro.Redis package (Redis job storage): RedisStorageOptions, RedisStorage and
// UseRedisStorage. The storage work is done by the served Hangfire.Redis.StackExchange package; its awaiting-jobs
// list fails and its statistics leave Awaiting and Retries empty, so those are answered here from the sets Hangfire keeps.
namespace Hangfire.Pro.Redis
{
    using Hangfire.Common;
    using Hangfire.States;
    using Hangfire.Storage;
    using Hangfire.Storage.Monitoring;

    public class RedisStorageOptions
    {
        /// <summary>
        /// Every Hangfire key starts with this prefix.
        /// </summary>
        public string Prefix { get; set; } = "{hangfire}:";
    }

    /// <summary>
    /// Redis job storage over a StackExchange.Redis connection string, keys under the options' prefix.
    /// </summary>
    public class RedisStorage : Hangfire.Redis.StackExchange.RedisStorage
    {
        public RedisStorage(string connectionString, RedisStorageOptions options)
            : base(connectionString, new Hangfire.Redis.StackExchange.RedisStorageOptions { Prefix = (options ?? new RedisStorageOptions()).Prefix })
        {
        }

        public override IMonitoringApi GetMonitoringApi() =>
            new MonitoringApi(this, ((Hangfire.Redis.StackExchange.RedisMonitoringApi)base.GetMonitoringApi()).GetDataBase());

        /// <summary>
        /// The served monitoring, but for the awaiting jobs and the statistics' Awaiting and Retries, read from the
        /// "awaiting" and "retries" sets (sorted sets under the prefix) that Hangfire's state handlers fill.
        /// </summary>
        private class MonitoringApi(RedisStorage storage, global::StackExchange.Redis.IDatabase database)
            : Hangfire.Redis.StackExchange.RedisMonitoringApi(storage, database)
        {
            public override StatisticsDto GetStatistics()
            {
                var statistics = base.GetStatistics();
                using var connection = (JobStorageConnection)storage.GetConnection();
                statistics.Awaiting = connection.GetSetCount("awaiting");
                statistics.Retries = connection.GetSetCount("retries");
                return statistics;
            }

            public override JobList<AwaitingJobDto> AwaitingJobs(int from, int count)
            {
                using var connection = (JobStorageConnection)storage.GetConnection();
                return new JobList<AwaitingJobDto>(connection.GetRangeFromSet("awaiting", from, from + count - 1).Select(jobId =>
                {
                    var job = connection.GetJobData(jobId);
                    var state = connection.GetStateData(jobId);
                    var awaiting = AwaitingState.StateName.Equals(state?.Name, StringComparison.OrdinalIgnoreCase);
                    // A job that has expired stays null; the dashboard shows it as such.
                    return new KeyValuePair<string, AwaitingJobDto>(jobId, job == null ? null! : new AwaitingJobDto
                    {
                        Job = job.Job,
                        LoadException = job.LoadException,
                        InvocationData = job.InvocationData,
                        InAwaitingState = awaiting,
                        AwaitingAt = awaiting && state!.Data.TryGetValue("CreatedAt", out var createdAt) ? JobHelper.DeserializeNullableDateTime(createdAt) : null,
                        StateData = awaiting ? state!.Data : null,
                        ParentStateName = awaiting && state!.Data.TryGetValue("ParentId", out var parentId) ? connection.GetStateData(parentId)?.Name : null
                    });
                }));
            }
        }
    }
}

namespace Hangfire
{
    using Hangfire.Pro.Redis;

    public static class RedisStorageGlobalConfigurationExtensions
    {
        public static IGlobalConfiguration<RedisStorage> UseRedisStorage(this IGlobalConfiguration configuration, string connectionString, RedisStorageOptions options)
        {
            return configuration.UseStorage(new RedisStorage(connectionString, options));
        }
    }
}
