// Stand-in for the batches of the Hangfire.Pro package: BatchJob, BatchJobClient, IBatchAction, batch continuations
// and UseBatches. A batch is kept in the job storage (a hash, its members, its pending members and its
// continuations); its jobs wait in the Awaiting state until the batch starts. When its last pending job reaches a
// final state the batch finishes (Succeeded, Completed when some were deleted, Deleted when cancelled) and each
// continuation runs or is deleted as its options say.
using System.Linq.Expressions;
using Hangfire.Batches.States;
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage;

namespace Hangfire.Batches.States
{
    public interface IBatchState
    {
        string Name { get; }
    }

    /// <summary>
    /// A batch created in this state starts at once.
    /// </summary>
    public sealed class BatchStartedState : IBatchState
    {
        public const string StateName = "Started";
        public string Name => StateName;
    }
}

namespace Hangfire
{
    /// <summary>
    /// The batch state a continuation waits for. OnAnyFinishedState is any of them; OnlyOnCompletedState takes a
    /// batch whose jobs all succeeded or were deleted; OnlyOnDeletedState a cancelled batch.
    /// </summary>
    [Flags]
    public enum BatchContinuationOptions
    {
        OnAnyFinishedState = 0,
        OnlyOnSucceededState = 1,
        OnlyOnCompletedState = 2,
        OnlyOnDeletedState = 4
    }

    public interface IBatchAction
    {
        string BatchId { get; }

        /// <summary>
        /// Adds a job to the batch; it gets the given state when the batch starts.
        /// </summary>
        string Create(Job job, IState state);

        string Enqueue(Expression<Func<Task>> methodCall);

        /// <summary>
        /// Starts a batch nested in this one; this batch finishes only after the nested one.
        /// </summary>
        string StartNew(Action<IBatchAction> createAction, string? description = null);
    }

    public class BatchJobClient
    {
        private readonly JobStorage _storage;

        public BatchJobClient() : this(JobStorage.Current)
        {
        }

        public BatchJobClient(JobStorage storage)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        /// <summary>
        /// The state argument is not used in this stub, so every batch created here starts at once,
        /// whereas Hangfire.Pro creates the batch in the state it is given.
        /// </summary>
        public string Create(Action<IBatchAction> createAction, IBatchState state, string? description = null)
        {
            var batchId = BatchStore.CreateBatch(_storage, createAction, description, null);
            BatchStore.Start(_storage, batchId);
            return batchId;
        }

        /// <summary>
        /// Adds jobs to an existing batch; false when the batch does not exist or has finished.
        /// </summary>
        public bool Attach(string batchId, Action<IBatchAction> attachAction)
        {
            using (var connection = _storage.GetConnection())
            {
                var batch = connection.GetAllEntriesFromHash(BatchStore.HashKey(batchId));
                if (batch == null || BatchStore.IsFinished(batch["State"]))
                    return false;
            }

            var action = new BatchAction(_storage, batchId);
            attachAction(action);

            using (var connection = _storage.GetConnection())
            {
                if (BatchStore.GetState(connection, batchId) == BatchStartedState.StateName)
                    BatchStore.StartMembers(_storage, action.Members);
            }

            return true;
        }

        public string ContinueBatchWith(string parentBatchId, Action<IBatchAction> createAction, string? description = null,
            BatchContinuationOptions options = BatchContinuationOptions.OnlyOnSucceededState)
        {
            var batchId = BatchStore.CreateBatch(_storage, createAction, description, null);
            BatchStore.AddContinuation(_storage, parentBatchId, "batch:" + batchId, options);
            return batchId;
        }

        public bool Cancel(string batchId) => BatchStore.Cancel(_storage, batchId);
    }

    public static class BatchJob
    {
        public static string StartNew(Action<IBatchAction> createAction, string? description = null) =>
            new BatchJobClient().Create(createAction, new BatchStartedState(), description);

        public static string ContinueBatchWith(string parentBatchId, Action<IBatchAction> createAction, string? description = null,
            BatchContinuationOptions options = BatchContinuationOptions.OnlyOnSucceededState) =>
            new BatchJobClient().ContinueBatchWith(parentBatchId, createAction, description, options);

        /// <summary>
        /// Deletes the batch's pending jobs (and those of its nested batches); the batch ends as Deleted.
        /// </summary>
        public static bool Cancel(string batchId) => new BatchJobClient().Cancel(batchId);
    }

    public static class BatchBackgroundJobClientExtensions
    {
        /// <summary>
        /// A job that waits for the batch and then gets nextState (Enqueued when null), or is deleted when the batch
        /// ends in a state the options do not name.
        /// </summary>
        public static string ContinueBatchWith(this IBackgroundJobClient client, string batchId, Expression<Func<Task>> methodCall,
            IState? nextState = null, BatchContinuationOptions options = BatchContinuationOptions.OnlyOnSucceededState)
        {
            var storage = (client as IBackgroundJobClientV2)?.Storage ?? JobStorage.Current;
            var jobId = client.Create(Job.FromExpression(methodCall), new BatchAwaitingState());

            using (var connection = storage.GetConnection())
                connection.SetJobParameter(jobId, BatchStore.NextStateParameter, BatchStore.Serialize(nextState ?? new EnqueuedState()));

            BatchStore.AddContinuation(storage, batchId, jobId, options);
            return jobId;
        }
    }

    public static class BatchGlobalConfigurationExtensions
    {
        /// <summary>
        /// Adds the filter that finishes batches; a finished batch's records expire after batchExpiration.
        /// </summary>
        public static IGlobalConfiguration UseBatches(this IGlobalConfiguration configuration, TimeSpan batchExpiration)
        {
            BatchStore.Expiration = batchExpiration;

            if (!GlobalJobFilters.Filters.Any(f => f.Instance is BatchFilter))
                configuration.UseFilter(new BatchFilter());

            return configuration;
        }
    }

    /// <summary>
    /// The state of a job that waits for its batch to start or for the batch it continues to finish.
    /// </summary>
    internal sealed class BatchAwaitingState : IState
    {
        public string Name => AwaitingState.StateName;
        public string Reason => "Waits for a batch";
        public bool IsFinal => false;
        public bool IgnoreJobLoadException => false;
        public Dictionary<string, string> SerializeData() => new();
    }

    internal sealed class BatchAction : IBatchAction
    {
        private readonly JobStorage _storage;
        private readonly BackgroundJobClient _client;

        public BatchAction(JobStorage storage, string batchId)
        {
            _storage = storage;
            _client = new BackgroundJobClient(storage);
            BatchId = batchId;
        }

        public string BatchId { get; }

        /// <summary>
        /// Members added by this action: job ids, and "batch:" + id for nested batches.
        /// </summary>
        public List<string> Members { get; } = new();

        public string Create(Job job, IState state)
        {
            var jobId = _client.Create(job, new BatchAwaitingState());

            using (var connection = _storage.GetConnection())
            {
                connection.SetJobParameter(jobId, BatchStore.BatchIdParameter, BatchId);
                connection.SetJobParameter(jobId, BatchStore.NextStateParameter, BatchStore.Serialize(state));
            }

            AddMember(jobId);
            return jobId;
        }

        public string Enqueue(Expression<Func<Task>> methodCall) => Create(Job.FromExpression(methodCall), new EnqueuedState());

        public string StartNew(Action<IBatchAction> createAction, string? description = null)
        {
            var nestedBatchId = BatchStore.CreateBatch(_storage, createAction, description, BatchId);
            AddMember("batch:" + nestedBatchId);
            return nestedBatchId;
        }

        private void AddMember(string member)
        {
            using var connection = _storage.GetConnection();
            using var transaction = connection.CreateWriteTransaction();
            transaction.AddToSet(BatchStore.MembersKey(BatchId), member);
            transaction.AddToSet(BatchStore.PendingKey(BatchId), member);
            transaction.Commit();
            Members.Add(member);
        }
    }

    /// <summary>
    /// Reports each batch job that reaches a final state (Succeeded or Deleted) to its batch.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class BatchFilter : JobFilterAttribute, IApplyStateFilter
    {
        public void OnStateApplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
        {
            if (context.NewState.Name != SucceededState.StateName && context.NewState.Name != DeletedState.StateName)
                return;

            var batchId = context.Connection.GetJobParameter(context.BackgroundJob.Id, BatchStore.BatchIdParameter);
            if (!string.IsNullOrEmpty(batchId))
                BatchStore.MemberFinished(context.Storage, batchId, context.BackgroundJob.Id, context.NewState.Name == DeletedState.StateName);
        }

        public void OnStateUnapplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
        {
        }
    }

    internal static class BatchStore
    {
        public const string BatchIdParameter = "BatchId";
        public const string NextStateParameter = "BatchNextState";
        private const string AwaitingName = "Awaiting";
        private const string SucceededName = "Succeeded";
        private const string CompletedName = "Completed";
        private const string DeletedName = "Deleted";
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(30);

        public static TimeSpan Expiration = TimeSpan.FromDays(7);

        public static string HashKey(string batchId) => "batch:" + batchId;
        public static string MembersKey(string batchId) => "batch:" + batchId + ":members";
        public static string PendingKey(string batchId) => "batch:" + batchId + ":pending";
        private static string ContinuationsKey(string batchId) => "batch:" + batchId + ":continuations";
        private static string LockKey(string batchId) => "batch:" + batchId + ":lock";

        public static string? GetState(IStorageConnection connection, string batchId) =>
            connection.GetAllEntriesFromHash(HashKey(batchId))?.GetValueOrDefault("State");

        public static bool IsFinished(string state) => state is SucceededName or CompletedName or DeletedName;

        public static string Serialize(IState state) => SerializationHelper.Serialize(state, SerializationOption.TypedInternal);

        /// <summary>
        /// A new batch waits (Awaiting) until Start; the action adds its jobs.
        /// </summary>
        public static string CreateBatch(JobStorage storage, Action<IBatchAction> createAction, string? description, string? parentBatchId)
        {
            var batchId = Guid.NewGuid().ToString();

            using (var connection = storage.GetConnection())
            {
                var batch = new Dictionary<string, string>
                {
                    ["State"] = AwaitingName,
                    ["Description"] = description ?? string.Empty,
                    ["CreatedAt"] = JobHelper.SerializeDateTime(DateTime.UtcNow)
                };
                if (parentBatchId != null)
                    batch["Parent"] = parentBatchId;

                connection.SetRangeInHash(HashKey(batchId), batch);
            }

            createAction(new BatchAction(storage, batchId));
            return batchId;
        }

        public static void Start(JobStorage storage, string batchId)
        {
            HashSet<string> members;
            using (var connection = storage.GetConnection())
            {
                connection.SetRangeInHash(HashKey(batchId), new Dictionary<string, string> { ["State"] = BatchStartedState.StateName });
                members = connection.GetAllItemsFromSet(MembersKey(batchId));
            }

            StartMembers(storage, members);
        }

        /// <summary>
        /// Moves waiting jobs to the state they were created for and starts nested batches.
        /// </summary>
        public static void StartMembers(JobStorage storage, IEnumerable<string> members)
        {
            var client = new BackgroundJobClient(storage);
            using var connection = storage.GetConnection();

            foreach (var member in members)
            {
                if (member.StartsWith("batch:", StringComparison.Ordinal))
                    Start(storage, member.Substring("batch:".Length));
                else
                    client.ChangeState(member, NextState(connection, member), AwaitingName);
            }
        }

        /// <summary>
        /// member is a job id or "batch:" + id. Runs the continuations when the batch thereby finishes.
        /// </summary>
        public static void MemberFinished(JobStorage storage, string batchId, string member, bool deleted)
        {
            List<string> continuations;
            string? parent;
            string state;

            using (var connection = storage.GetConnection())
            using (connection.AcquireDistributedLock(LockKey(batchId), LockTimeout))
            {
                using (var transaction = connection.CreateWriteTransaction())
                {
                    transaction.RemoveFromSet(PendingKey(batchId), member);
                    if (deleted)
                        transaction.SetRangeInHash(HashKey(batchId), new Dictionary<string, string> { ["AnyDeleted"] = "1" });
                    transaction.Commit();
                }

                if (!TryFinish(connection, batchId, out state, out continuations, out parent))
                    return;
            }

            RunContinuations(storage, batchId, state, continuations, parent);
        }

        public static void AddContinuation(JobStorage storage, string parentBatchId, string continuation, BatchContinuationOptions options)
        {
            string? state;
            using (var connection = storage.GetConnection())
            using (connection.AcquireDistributedLock(LockKey(parentBatchId), LockTimeout))
            {
                state = GetState(connection, parentBatchId)
                        ?? throw new InvalidOperationException($"Batch '{parentBatchId}' does not exist.");

                if (!IsFinished(state))
                {
                    using var transaction = connection.CreateWriteTransaction();
                    transaction.AddToSet(ContinuationsKey(parentBatchId), (int)options + "|" + continuation);
                    transaction.Commit();
                    return;
                }
            }

            // The batch has already finished: the continuation is decided now.
            RunContinuation(storage, parentBatchId, state, continuation, options);
        }

        public static bool Cancel(JobStorage storage, string batchId)
        {
            HashSet<string> pending;
            using (var connection = storage.GetConnection())
            using (connection.AcquireDistributedLock(LockKey(batchId), LockTimeout))
            {
                var state = GetState(connection, batchId);
                if (state == null || IsFinished(state))
                    return false;

                connection.SetRangeInHash(HashKey(batchId), new Dictionary<string, string> { ["Cancelled"] = "1" });
                pending = connection.GetAllItemsFromSet(PendingKey(batchId));
            }

            var client = new BackgroundJobClient(storage);
            foreach (var member in pending)
            {
                if (member.StartsWith("batch:", StringComparison.Ordinal))
                    Cancel(storage, member.Substring("batch:".Length));
                else
                    client.Delete(member);
            }

            // A batch with nothing left pending (or nothing at all) finishes here.
            List<string> continuations;
            string? parent;
            string finalState;
            using (var connection = storage.GetConnection())
            using (connection.AcquireDistributedLock(LockKey(batchId), LockTimeout))
            {
                if (!TryFinish(connection, batchId, out finalState, out continuations, out parent))
                    return true;
            }

            RunContinuations(storage, batchId, finalState, continuations, parent);
            return true;
        }

        /// <summary>
        /// Caller holds the batch lock. A started (or cancelled) batch with no pending members gets its final state.
        /// </summary>
        private static bool TryFinish(IStorageConnection connection, string batchId, out string state, out List<string> continuations, out string? parent)
        {
            state = string.Empty;
            continuations = new List<string>();
            var batch = connection.GetAllEntriesFromHash(HashKey(batchId));
            parent = batch?.GetValueOrDefault("Parent");

            if (batch == null || IsFinished(batch["State"]) || connection.GetAllItemsFromSet(PendingKey(batchId)).Count > 0)
                return false;

            var cancelled = batch.ContainsKey("Cancelled");
            if (batch["State"] != BatchStartedState.StateName && !cancelled)
                return false;

            state = cancelled ? DeletedName : batch.ContainsKey("AnyDeleted") ? CompletedName : SucceededName;
            continuations = connection.GetAllItemsFromSet(ContinuationsKey(batchId)).ToList();

            using var transaction = connection.CreateWriteTransaction();
            transaction.SetRangeInHash(HashKey(batchId), new Dictionary<string, string>
            {
                ["State"] = state,
                ["FinishedAt"] = JobHelper.SerializeDateTime(DateTime.UtcNow)
            });
            if (transaction is JobStorageTransaction expiring)
            {
                expiring.ExpireHash(HashKey(batchId), Expiration);
                expiring.ExpireSet(MembersKey(batchId), Expiration);
                expiring.ExpireSet(PendingKey(batchId), Expiration);
                expiring.ExpireSet(ContinuationsKey(batchId), Expiration);
            }
            transaction.Commit();
            return true;
        }

        private static void RunContinuations(JobStorage storage, string batchId, string state, List<string> continuations, string? parent)
        {
            foreach (var entry in continuations)
            {
                var separator = entry.IndexOf('|');
                RunContinuation(storage, batchId, state, entry.Substring(separator + 1), (BatchContinuationOptions)int.Parse(entry.Substring(0, separator)));
            }

            // A nested batch counts as one member of its parent.
            if (parent != null)
                MemberFinished(storage, parent, "batch:" + batchId, state != SucceededName);
        }

        private static void RunContinuation(JobStorage storage, string batchId, string state, string continuation, BatchContinuationOptions options)
        {
            var runs = options switch
            {
                BatchContinuationOptions.OnAnyFinishedState => true,
                BatchContinuationOptions.OnlyOnSucceededState => state == SucceededName,
                BatchContinuationOptions.OnlyOnCompletedState => state is SucceededName or CompletedName,
                BatchContinuationOptions.OnlyOnDeletedState => state == DeletedName,
                _ => false
            };

            if (continuation.StartsWith("batch:", StringComparison.Ordinal))
            {
                var continuationBatchId = continuation.Substring("batch:".Length);
                if (runs)
                    Start(storage, continuationBatchId);
                else
                    Cancel(storage, continuationBatchId);
                return;
            }

            var client = new BackgroundJobClient(storage);
            using var connection = storage.GetConnection();
            client.ChangeState(continuation,
                runs ? NextState(connection, continuation) : new DeletedState { Reason = $"Batch {batchId} ended {state}, which its options do not name" },
                AwaitingName);
        }

        private static IState NextState(IStorageConnection connection, string jobId)
        {
            var serialized = connection.GetJobParameter(jobId, NextStateParameter);
            return string.IsNullOrEmpty(serialized)
                ? new EnqueuedState()
                : SerializationHelper.Deserialize<IState>(serialized, SerializationOption.TypedInternal);
        }
    }
}
