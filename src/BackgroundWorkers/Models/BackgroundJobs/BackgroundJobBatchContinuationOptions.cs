/*
 * OnAnyFinishedState is 0, so HasFlag(OnAnyFinishedState) is true for every value; the other
 * members are distinct bits.
 */
using System;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;

[Flags]
public enum BackgroundJobBatchContinuationOptions
{
    OnAnyFinishedState = 0,
    OnlyOnSucceededState = 1,
    OnlyOnCompletedState = 2,
    OnlyOnDeletedState = 4,
}
