/*
 * Holds retention and expiry durations for background jobs, plus per-type overrides and, within
 * each override, per-key exception overrides that can set a log level, a target job state or a
 * retention. Each level has its own IsValid check. The top-level check only requires
 * DeleteOlderThan and does not visit the overrides, so those must be validated separately.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
using Weltetor.Wildcat.Shared.Extensions;
using Serilog.Events;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Models;

public class BackgroundJobSettings
{
    public TimeSpan? DeleteOlderThan { get; set; }
    public TimeSpan? DeleteSuccessfulOlderThan { get; set; }

    public TimeSpan? BatchJobExpirationTime { get; set; }

    public List<Override>? Overrides { get; set; }

    public Guid ShareLockId { get; set; }

    public bool IsValid()
    {
        return DeleteOlderThan != null;
    }

    public class Override
    {
        public string TypeName { get; set; }
        public TimeSpan? DeleteOlderThan { get; set; }
        public TimeSpan? DeleteSuccessfulOlderThan { get; set; }
        public Dictionary<string, ExceptionOverride>? Exceptions { get; set; }
        public bool IsValid()
        {
            if (TypeName.IsNullEmptyOrWhiteSpace()) return false;
            // An override with a type name is still rejected when it has no duration and a null or
            // empty exception map; any one of the three is enough.
            if (DeleteOlderThan == null && DeleteSuccessfulOlderThan == null && (Exceptions == null || Exceptions.Count == 0))
            {
                return false;
            }
            return true;
        }
    }

    public class ExceptionOverride
    {
        public LogEventLevel? LogLevel { get; set; }
        public BackgroundJobState? TransitionState { get; set; }
        public TimeSpan? DeleteOlderThan { get; set; }
        public bool IsValid()
        {
            return LogLevel != null || TransitionState != null || DeleteOlderThan != null;
        }
    }
}
