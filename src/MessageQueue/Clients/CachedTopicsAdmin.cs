using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;

namespace Weltetor.Wildcat.Shared.MessageQueue.Clients
{
    /// <summary>
    /// Memoizes <see cref="IAdmin.GetTopics(bool)"/> so a poll cycle that asks for health, then per-topic capacity,
    /// reuses one broker snapshot instead of issuing a metadata round-trip per call.
    ///
    /// <para>Thread safety: guarded by a lock. Concurrent callers within a cycle either start the single underlying
    /// fetch or wait on the in-flight one — they never observe a partial snapshot.</para>
    /// </summary>
    public sealed class CachedTopicsAdmin : IAdmin
    {
        /// <summary>
        /// Single-cycle TTL. Long enough that every read in the cycle benefits from one fetch; short enough that a
        /// topic deletion / partition resize between cycles is observed by the next cycle.
        /// </summary>
        public static readonly TimeSpan TimeToLive = TimeSpan.FromSeconds(5);

        private readonly IAdmin _inner;
        private readonly IReadOnlyCollection<string>? _topicNames;
        private readonly TimeSpan _timeToLive;
        private readonly Func<DateTime> _clock;
        private readonly ILogger? _logger;
        private readonly object _gate = new();

        private IReadOnlyCollection<ITopic>? _snapshot;
        private DateTime _snapshotTakenAt;
        private int _fetchCount;

        public CachedTopicsAdmin(IAdmin inner, IReadOnlyCollection<string>? topicNames = null, ILogger? logger = null)
            : this(inner, topicNames, TimeToLive, () => DateTime.UtcNow, logger)
        {
        }

        internal CachedTopicsAdmin(IAdmin inner, IReadOnlyCollection<string>? topicNames, TimeSpan timeToLive, Func<DateTime> clock, ILogger? logger = null)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _topicNames = topicNames;
            _timeToLive = timeToLive;
            _clock = clock ?? throw new ArgumentNullException(nameof(clock));
            _logger = logger;
        }

        /// <summary>
        /// Number of times this wrapper has paid the metadata roundtrip since construction. Exposed for tests so
        /// they can assert "two consumer calls produce one metadata request".
        /// </summary>
        public int FetchCount
        {
            get
            {
                lock (_gate)
                {
                    return _fetchCount;
                }
            }
        }

        /// <inheritdoc />
        public IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets)
        {
            // includeOffsets=true calls consumer.GetOffsets per partition and is too expensive to cache aggressively.
            // Pass through uncached (with the construction-time filter) so a caller that needs offsets observes fresh values rather than a TTL-stale
            // snapshot.
            if (includeOffsets)
            {
                return _topicNames == null
                    ? _inner.GetTopics(true)
                    : _inner.GetTopics(true, _topicNames);
            }

            lock (_gate)
            {
                // The snapshot is served only while it is younger than the TTL. After Invalidate
                // nulls it, the next call refetches even within the TTL.
                if (_snapshot != null && (_clock() - _snapshotTakenAt) < _timeToLive)
                {
                    return _snapshot;
                }

                // The construction-time filter decides which inner overload is used.
                _snapshot = _topicNames == null
                    ? _inner.GetTopics(false)
                    : _inner.GetTopics(false, _topicNames);
                // The time is stamped after the fetch, so the TTL counts from when data arrived
                // rather than when the request began.
                _snapshotTakenAt = _clock();
                // Only real fetches are counted. Cache hits and pass-through calls are not.
                _fetchCount++;
                return _snapshot;
            }
        }

        /// <inheritdoc />
        public IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets, IReadOnlyCollection<string>? topicNames)
        {
            // Honour the per-call filter at the inner layer; the cache is keyed to the wrapper's construction-time
            // filter and is not meant to be filtered further at call-time.
            return _inner.GetTopics(includeOffsets, topicNames);
        }

        /// <inheritdoc />
        public Task<IReadOnlyCollection<ITopic>> GetTopicInfoAsync(IReadOnlyCollection<string> topics)
        {
            // GetTopicInfoAsync also calls admin.GetGroupData() (ListConsumerGroups) per call. Group membership
            // shifts as consumers scale up/down, so it is not cached here.
            return _inner.GetTopicInfoAsync(topics);
        }

        /// <inheritdoc />
        /// <remarks>
        /// Drops the cached snapshot after delegating so the next <see cref="GetTopics(bool)"/> call repopulates
        /// against the post-mutation broker state. Applies to all three mutation surfaces — they all change what
        /// <c>GetTopics</c> returns (topic exists, partition count), so a stale snapshot served after the
        /// mutation would lie about the topology.
        /// </remarks>
        public async Task CreateTopic(MessageQueueTopicSettings messageQueueTopicSettings)
        {
            await _inner.CreateTopic(messageQueueTopicSettings).ConfigureAwait(false);
            // Invalidation runs only after the inner call succeeds. If the call throws, the old
            // snapshot survives until its TTL expires.
            Invalidate();
        }

        /// <inheritdoc />
        /// <remarks>See <see cref="CreateTopic"/>.</remarks>
        public async Task DeleteTopic(string topicName)
        {
            await _inner.DeleteTopic(topicName).ConfigureAwait(false);
            Invalidate();
        }

        /// <inheritdoc />
        public Task<Dictionary<string, string>> GetTopicConfig(string topic)
        {
            // Not cached — callers of the config want live broker state.
            return _inner.GetTopicConfig(topic);
        }

        /// <inheritdoc />
        public Task SetTopicConfig(string topicName, string config, string value)
        {
            // Unlike the other mutations, this leaves the snapshot in place, because a config
            // change does not alter the topic list or partition counts.
            return _inner.SetTopicConfig(topicName, config, value);
        }

        /// <inheritdoc />
        /// <remarks>See <see cref="CreateTopic"/>.</remarks>
        public async Task SetPartitions(string topicName, int partitions)
        {
            await _inner.SetPartitions(topicName, partitions).ConfigureAwait(false);
            Invalidate();
        }

        /// <summary>
        /// Drops the cached snapshot so the next <see cref="GetTopics(bool)"/> call re-fetches. Used by callers that
        /// know broker state has changed (e.g. after a topic create / delete) without paying for a full new wrapper.
        /// </summary>
        public void Invalidate()
        {
            lock (_gate)
            {
                _snapshot = null;
            }
        }

        /// <summary>
        /// Emits one structured log on cycle-end showing how many metadata roundtrips the cycle actually paid for.
        /// If <c>FetchCount</c> is 1 throughout a successful cycle, the cache held; if it's 2+ the snapshot expired
        /// or was invalidated mid-cycle. Operators can grep for this line to spot regressions without
        /// instrumenting the inner admin.
        /// </summary>
        public void Dispose()
        {
            if (_logger != null)
            {
                _logger.Information(
                    "Kafka topic metadata fetched {FetchCount} time(s) for {TopicCount} topic(s) during this cycle",
                    FetchCount,
                    _topicNames?.Count ?? -1);
            }

            // Dispose has no guard against repeated calls. Each call logs again and disposes the
            // inner admin again.
            _inner.Dispose();
        }
    }
}
