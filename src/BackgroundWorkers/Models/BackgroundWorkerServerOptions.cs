/*
 * Holds a worker count, queue names and a server name for a background worker server.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models;

public class BackgroundWorkerServerOptions
{
    public int WorkerCount { get; set; }

    public string[] Queues { get; set; }

    public string ServerName { get; set; }
}
