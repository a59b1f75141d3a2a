/*
 * Unlike the batch options, there is no completed state here, and OnlyOnDeletedState is 2.
 */
using System;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;

[Flags]
public enum BackgroundJobContinuationOptions
{
    OnAnyFinishedState = 0,
    OnlyOnSucceededState = 1,
    OnlyOnDeletedState = 2,
}
