/*
 * Translates this library's enums for retry exhaustion, final job state and throttling into their
 * Hangfire counterparts. Every switch throws ArgumentOutOfRangeException for a value it does not
 * map.
 */
using System;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
using Hangfire;
using Hangfire.States;
using Hangfire.Throttling;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;

public static class HangfireEnumExtensions
{
    public static AttemptsExceededAction ToAttemptsExceededAction(this RetryAttemptsExceededAction action) => action switch
    {
        RetryAttemptsExceededAction.Fail => AttemptsExceededAction.Fail,
        RetryAttemptsExceededAction.Delete => AttemptsExceededAction.Delete,
        _ => throw new ArgumentOutOfRangeException(nameof(action), action, null)
    };

    /// <summary>
    /// Failed wraps the exception directly. Deleted records it as an ExceptionInfo built from the
    /// exception type's short name and its message, with a nested ExceptionInfo made from the
    /// exception itself. ex is dereferenced in the Deleted branch.
    /// </summary>
    public static IState ToHangfireState(this BackgroundJobState state, Exception ex) => state switch
    {
        BackgroundJobState.Failed => new FailedState(ex),
        BackgroundJobState.Deleted => new DeletedState(new ExceptionInfo(ex.GetType().Name, ex.Message,
            new ExceptionInfo(ex))),
        _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
    };

    public static ThrottlingAction ToThrottlingAction(this ThrottlingLimitExceededAction action) =>
        action switch
        {
            ThrottlingLimitExceededAction.RetryJob => ThrottlingAction.RetryJob,
            ThrottlingLimitExceededAction.DeleteJob => ThrottlingAction.DeleteJob,
            _ => throw new ArgumentOutOfRangeException(nameof(action), action, null)
        };
}
