/*
 * At host start, registers each JobSchedule as a recurring job and then passes the registered ids
 * to the worker's removal of other recurring jobs. After that it initializes the Hangfire metrics.
 * Each job is resolved from one scope created for startup, and a type that is not an
 * IBackgroundJob is logged and skipped. Stopping only writes a log line.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Metrics;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
using Hangfire;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Services;

public class BackgroundJobHostedService : IHostedService
{
    private readonly IEnumerable<JobSchedule> _jobSchedules;
    private readonly IBackgroundWorker _backgroundWorker;
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger _logger;
    private readonly IHangfireMetricsManager _hangfireMetricsManager;

    public BackgroundJobHostedService(IEnumerable<JobSchedule> jobSchedules,
        IBackgroundWorker backgroundWorker, IServiceProvider serviceProvider,
        IHangfireMetricsManager hangfireMetricsManager, ILogger logger)
    {
        _jobSchedules = jobSchedules;
        _backgroundWorker = backgroundWorker;
        _serviceProvider = serviceProvider;
        _hangfireMetricsManager = hangfireMetricsManager;
        _logger = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.Information("Starting BackgroundJobHostedService");
        try
        {
            var existingJobIds = new List<Guid>();
            // The scope, with any disposable services it created, is disposed when StartAsync
            // returns.
            using var scope = _serviceProvider.CreateScope();

            foreach (var schedule in _jobSchedules)
            {
                // GetRequiredService throws for an unregistered type. The as-cast handles only
                // registered types that are not IBackgroundJob.
                var job = scope.ServiceProvider.GetRequiredService(schedule.JobType) as IBackgroundJob;
                if (job == null)
                {
                    _logger.Warning("Invalid job type {JobType}",
                        schedule.JobType.Name);
                    continue;
                }

                // The recurring id is the job's JobId, the same value added to existingJobIds
                // below, so the removal step can match them.
                _backgroundWorker.AddRecurringJob(job.JobId.ToString(),
                    () => job.ExecuteAsync(job.JobId, cancellationToken),
                    schedule.CronExpression,
                    schedule.TimeZoneId);
                existingJobIds.Add(job.JobId);
            }

            // Runs only after every schedule is registered, and receives the ids of the jobs
            // registered here and no others.
            await DeleteRemovedJobs(existingJobIds, cancellationToken);

            _hangfireMetricsManager.Initialize();
        }
        catch (Exception ex)
        {
            // Rethrowing makes host startup fail. An error from DeleteRemovedJobs is logged there
            // and then logged again here.
            _logger.Error(ex, "Error on StartAsync");
            throw;
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.Information("Stopping BackgroundJobHostedService");
        return Task.CompletedTask;
    }

    private async Task DeleteRemovedJobs(List<Guid> existingJobIds, CancellationToken cancellationToken)
    {
        try
        {
            await _backgroundWorker.DeleteRemovedRecurringJobs(existingJobIds, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error on DeleteRemovedJobs");
            throw;
        }
    }
}
