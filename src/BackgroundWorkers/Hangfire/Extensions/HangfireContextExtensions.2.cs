/*
 * Reads and writes custom parameters stored by name on a Hangfire background job, so a value set
 * on a CreatingContext at enqueue time can be read later from the perform, activation,
 * state-election or apply-state contexts. A missing parameter reads as the type's default: null
 * for strings and nullable types, 0 for int. Correlation ids fall back to the job's
 * IBackgroundJobInfo argument, and retry limits fall back to that argument or the method's
 * BackgroundWorkerOptionsAttribute. The retry check compares the stored RetryCount with the job's
 * AutomaticRetryAttribute filter.
 */
using System;
using System.Linq;
using System.Reflection;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Hangfire;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using Hangfire.States;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;

public static class HangfireContextExtensions
{
    /// <summary>
    /// These keys are public so other code can read the parameters by name; the private keys below
    /// are reached only through these helpers.
    /// </summary>
    public const string CustomJobIdKey = "CustomJobId";
    public const string RunCountKey = "RunCount";
    public const string RetryCountKey = "RetryCount";

    private const string XCorrelationIdKey = "XCorrelationId";
    private const string RetryEnabledKey = "RetryEnabled";
    private const string ClientIdKey = "ClientId";
    private const string TypeNameKey = "TypeName";

    public static string? GetTraceParent(this PerformContext context) =>
        context.GetJobParameter<string>("TraceParent");

    public static void SetTraceParent(this CreatingContext context, string traceParent) =>
        context.SetJobParameter("TraceParent", traceParent);

    /// <summary>
    /// Example: a job created with SetCorrelationId returns that Guid; a job without the parameter
    /// but with an IBackgroundJobInfo argument returns that argument's CorrelationId; otherwise
    /// null.
    /// </summary>
    public static Guid? GetCorrelationId(this PerformContext context) =>
        context.GetJobParameter<Guid?>(XCorrelationIdKey) ?? context.BackgroundJob.GetCorrelationId();

    public static Guid? GetCorrelationId(this JobActivatorContext context) =>
        context.GetJobParameter<Guid?>(XCorrelationIdKey) ?? context.BackgroundJob.GetCorrelationId();

    public static bool? GetRetryEnabled(this ElectStateContext context) =>
        context.GetJobParameter<bool?>(RetryEnabledKey);

    /// <summary>
    /// Until SetRunCount stores a value, this reads as 0.
    /// </summary>
    public static int GetRunCount(this PerformingContext context) =>
        context.GetJobParameter<int>(RunCountKey);

    public static int GetRunCount(this ElectStateContext context) =>
        context.GetJobParameter<int>(RunCountKey);

    public static int GetRetryCount(this PerformContext context) =>
        context.GetJobParameter<int>(RetryCountKey);

    /// <summary>
    /// Precedence: an IBackgroundJobInfo argument's GetRetryAttempts wins over the method's
    /// BackgroundWorkerOptionsAttribute. With neither, the limit is 0.
    /// </summary>
    public static int GetMaxRetryAttempts(this PerformContext context) =>
        context.BackgroundJob.Job.Args.FirstOrDefault(a => a is IBackgroundJobInfo) is IBackgroundJobInfo backgroundJobInfo
            ? backgroundJobInfo.GetRetryAttempts()
            : context.BackgroundJob.Job.Method.GetCustomAttribute<BackgroundWorkerOptionsAttribute>()?.RetryAttempts ?? 0;

    public static void SetCorrelationId(this PerformContext context, Guid xCorrelationId) =>
        context.SetJobParameter(XCorrelationIdKey, xCorrelationId);

    public static void SetCorrelationId(this CreatingContext context, Guid xCorrelationId) =>
        context.SetJobParameter(XCorrelationIdKey, xCorrelationId);

    public static void SetTypeName(this CreatingContext context, string typeName) =>
        context.SetJobParameter(TypeNameKey, typeName);

    public static string? GetTypeName(this PerformContext context) =>
        context.GetJobParameter<string>(TypeNameKey);

    public static string? GetTypeName(this ApplyStateContext context) =>
        context.GetJobParameter<string>(TypeNameKey);

    public static string? GetTypeName(this ElectStateContext context) =>
        context.GetJobParameter<string>(TypeNameKey);
    
    public static void SetRetryEnabled(this CreatingContext context, bool retryEnabled) =>
        context.SetJobParameter(RetryEnabledKey, retryEnabled);
    
    public static void SetClientId(this CreatingContext context, Guid clientId) =>
        context.SetJobParameter(ClientIdKey, clientId);

    public static void SetRunCount(this PerformingContext context, int runCount) =>
        context.SetJobParameter(RunCountKey, runCount);

    public static void SetCustomJobId(this CreatingContext context, Guid jobId) =>
        context.SetJobParameter(CustomJobIdKey, jobId);

    /// <summary>
    /// Jobs with no AutomaticRetryAttribute filter count as exhausted. Otherwise, with Attempts 3,
    /// a stored RetryCount of 0 to 2 gives false, and 3 or more (or the default 0 when Attempts is
    /// 0) gives true.
    /// </summary>
    public static bool IsRetryAttemptsExceeded(this ElectStateContext context)
    {
        // Only the first matching filter from the global providers is used.
        var attribute = JobFilterProviders.Providers
            .GetFilters(context.BackgroundJob.Job)
            .FirstOrDefault(f => f.Instance is AutomaticRetryAttribute)
            ?.Instance as AutomaticRetryAttribute;
    
        if (attribute == null)
        {
            return true;
        }
    
        var retryCount = context.GetJobParameter<int>(RetryCountKey);
        if (attribute.Attempts > retryCount)
        {
            return false;
        }
    
        return true;
    }
    
    /// <summary>
    /// Only the first IBackgroundJobInfo argument is read; a job with no arguments or none of that
    /// type yields null.
    /// </summary>
    private static Guid? GetCorrelationId(this BackgroundJob backgroundJob) =>
        backgroundJob.Job.Args.Count > 0 &&
        backgroundJob.Job.Args.FirstOrDefault(a => a is IBackgroundJobInfo) is IBackgroundJobInfo info
            ? info.CorrelationId
            : null;
}
