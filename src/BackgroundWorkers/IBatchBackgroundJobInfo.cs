/*
 * Adds a batch id and key/value job parameters to IBackgroundJobInfo. Both setters return the
 * interface, so calls can be chained.
 */
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public interface IBatchBackgroundJobInfo : IBackgroundJobInfo
{
    string BatchId { get; }

    List<KeyValuePair<string, string>> JobParameters { get; }

    IBatchBackgroundJobInfo SetBatchId(string batchId);

    IBatchBackgroundJobInfo AddOrUpdateJobParameter(string key, string value);
}
