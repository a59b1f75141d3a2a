/*
 * Serializes data migration batches onto the data_migration Kafka topic through one background
 * worker. MigrateDataAsync queues a batch on a one-slot channel together with a completion source
 * and waits for that source. The worker, started in the constructor, reads nodes one at a time,
 * waits until the topic's largest unconsumed backlog drops under the limit, posts each DTO through
 * a MessageBox and then completes or faults the node's source. Dispose cancels the worker, closes
 * the channel, waits up to a timeout and faults any nodes still queued so no caller is left
 * waiting.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Helpers;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;


namespace Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations
{
    public sealed class MigrationMessageBox : IDisposable
    {
        /// <summary>
        /// Capacity 1 with Wait mode: one batch can sit queued while another is processed, and
        /// further writers wait inside WriteAsync.
        /// </summary>
        private readonly Channel<MigrationQueueNode> _channel;
        /// <summary>
        /// Cancelled by Dispose; it stops the worker, the reader loop, the backlog wait and any
        /// pending writes.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new();
        private readonly IMessageQueueFactory _messageQueueFactory;
        private readonly ILogger _logger;
        private readonly IOptions<KafkaClientSettings> _options;
        private readonly Task _processingTask;
        /// <summary>
        /// Backlog limit: a batch waits while the largest unconsumed count reported for
        /// data_migration is 100000 or more.
        /// </summary>
        private readonly static long MAX_MIGRATION_TOPIC_UNCONSUMED = 100000;

        /// <summary>
        /// How long Dispose blocks on the worker before logging a warning and carrying on.
        /// </summary>
        private readonly static TimeSpan DISPOSE_TIMEOUT = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Volatile so that a Dispose on another thread is seen by the check in MigrateDataAsync.
        /// </summary>
        private volatile bool _disposedValue;

        public MigrationMessageBox(IMessageQueueFactory messageQueueFactory, ILogger logger, IOptions<KafkaClientSettings> options)
        {
            _channel = Channel.CreateBounded<MigrationQueueNode>(new BoundedChannelOptions(1)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
                SingleWriter = false
            });
            _messageQueueFactory = messageQueueFactory;
            _logger = logger;
            _options = options;
            // The worker starts at once and reads the fields above, so they must be assigned
            // before this call.
            _processingTask = StartProcessing();
        }

        public async Task MigrateDataAsync(IReadOnlyCollection<IMessageQueueDto> data)
        {
            if (_disposedValue)
            {
                throw new ObjectDisposedException(nameof(MigrationMessageBox));
            }
            // Continuations run asynchronously so that completing the source does not run the
            // caller's code on the worker thread and stall the loop.
            var source = new TaskCompletionSource(
                TaskCreationOptions.RunContinuationsAsynchronously);
            // Waits here while the slot is taken; after Dispose, the cancelled token or the
            // completed writer makes this throw.
            await _channel.Writer.WriteAsync(new MigrationQueueNode(data, source),
                                             _cancellationTokenSource.Token);
            // Rethrows the worker's exception for this batch, or the ObjectDisposedException set
            // when Dispose drains the node.
            await source.Task; // wait for the worker to finish processing this node
        }
        /// <summary>
        /// Polls the topic's backlog until it falls under the limit or the token is cancelled;
        /// errors, including a cancelled delay, are logged as warnings and the loop checks the
        /// token again.
        /// </summary>
        private async Task WaitForMigrationTopicAsync(IAdmin adminClient,
                                                      CancellationToken cancellationToken)
        {
            string[] topics = ["data_migration"];
            DateTime? startWaitTime = null;
            var nth = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // wait for migration topic is unconsumed is smaller the MAX_MIGRATION_TOPIC_UNCONSUMED
                    var item = (await adminClient.GetTopicInfoAsync(topics)).FirstOrDefault()?.GetMaxUnconsumed()
                        ?? default;
                    // A missing count is treated as no backlog, so the wait ends.
                    if (item.Unconsumed is null || item.Unconsumed < MAX_MIGRATION_TOPIC_UNCONSUMED)
                    {
                        break;
                    }
                    // Set on the first over-limit poll only, so the logged wait time counts from
                    // that poll.
                    startWaitTime ??= DateTime.Now;
                    _logger.Information(
                        "Waiting migration topic {WaitTime} Group: {ConsumerGroup} Count: {ConsumerUnconsumedCount} Partition: {Partition}",
                        startWaitTime is not null ? DateTime.Now - startWaitTime : null,
                        item.Consumer.ConsumerName,
                        item.Unconsumed,
                        item.Partition.Number);
                    // The back-off grows by one second per poll up to 60 s: the first retry is
                    // immediate, then 1 s, 2 s, and so on, and from the 61st poll on it stays at
                    // 60 s.
                    await Task.Delay(1000 * Math.Min(nth++, 60), cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.Warning(ex, "Waiting for migration topic...");
                }
            }
        }

        /// <summary>
        /// Sends one batch only after the backlog wait; a new MessageBox per batch posts each DTO
        /// in its own one-element batch on data_migration, then waits for delivery when Send
        /// returns a result.
        /// </summary>
        private async Task ProcessPayloadAsync(IAdmin admin,
                                               IReadOnlyCollection<IMessageQueueDto> messageQueueDtos,
                                              CancellationToken cancellationToken)
        {
            await WaitForMigrationTopicAsync(admin, cancellationToken);
            var messageBox = new MessageBox(_messageQueueFactory,
                                            null,
                                            _options,
                                            _logger);
            foreach (var i in messageQueueDtos)
            {
                messageBox.PostMessage("data_migration",
                                    EventTypes.Migration,
                                    [i]);
            }
            var result = await messageBox.Send(cancellationToken).ConfigureAwait(false);
            if (result is not null)
            {
                await result.WaitForCompletion(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Worker loop: one admin client serves every node read in a pass; a failure outside a
        /// node's own processing is logged, followed by a 1 s wait and a new pass with a new admin
        /// client.
        /// </summary>
        private Task StartProcessing()
        {
            var token = _cancellationTokenSource.Token;
            return Task.Run(async () =>
            {
                _logger.Information("Data Migration task started");
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        using var admin = _messageQueueFactory.CreateNewAdmin();
                        await foreach (var node in _channel.Reader.ReadAllAsync(token).ConfigureAwait(false))
                        {
                            try
                            {
                                await ProcessPayloadAsync(admin, node.Data, token).ConfigureAwait(false);
                                // Errors from one node go to that node's caller and do not stop
                                // the loop.
                                node.Source.TrySetResult();
                            }
                            catch (Exception ex)
                            {
                                node.Source.TrySetException(ex);
                            }
                        }
                        // ReadAllAsync ends only when the writer is completed, so reaching this
                        // point ends the worker.
                        break;
                    }
                    catch (OperationCanceledException)
                    {
                        // Normal shutdown path.
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "Error in migration message box processing loop.");
                        // The delay swallows cancellation, so a Dispose during it lets the while
                        // condition end the loop.
                        await DelayBeforeRetryAsync(token).ConfigureAwait(false);
                    }
                }
                _logger.Information("Data Migration task finished");
            });
        }

        public void Dispose()
        {
            DisposeInternal();
            GC.SuppressFinalize(this);
        }

        private static async Task DelayBeforeRetryAsync(CancellationToken token)
        {
            try
            {
                await Task.Delay(1000, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void DisposeInternal()
        {
            if (!_disposedValue)
            {
                _disposedValue = true;
                // The order matters: cancelling stops the worker and blocked writers, completing
                // the writer ends ReadAllAsync, and only then is the worker waited on and the
                // channel drained.
                _cancellationTokenSource.Cancel();

                // Wake any producers and any worker awaiting the channel so
                // node.Source is never abandoned. The worker will exit on cancellation;
                // anything still in the channel is faulted below.
                _channel.Writer.Complete();

                try
                {
                    // Blocks the disposing thread for at most DISPOSE_TIMEOUT; a timeout is only
                    // logged.
                    if (!_processingTask.Wait(DISPOSE_TIMEOUT))
                    {
                        _logger.Warning("Data Migration task did not finish within {Timeout} of Dispose",
                            DISPOSE_TIMEOUT);
                    }
                }
                catch (AggregateException ex)
                {
                    // A faulted worker surfaces here as an AggregateException, and its inner
                    // exception is logged.
                    _logger.Error(ex.InnerException ?? ex, "Data Migration task faulted");
                }

                // Complete any nodes still sitting in the channel so no caller waits forever.
                while (_channel.Reader.TryRead(out var node))
                {
                    node.Source.TrySetException(new ObjectDisposedException(nameof(MigrationMessageBox)));
                }

                // Disposed last, after the wait and the drain that use its token's state.
                _cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Pairs a batch with the source its caller awaits; either the worker or Dispose completes
        /// Source.
        /// </summary>
        private record struct MigrationQueueNode(IReadOnlyCollection<IMessageQueueDto> Data, TaskCompletionSource Source);
    }
}
