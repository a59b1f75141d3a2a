/*
 * Tracks in-flight requests on one unlabelled gauge. Start adds one and Finish subtracts one, so
 * each Start needs a matching Finish to keep the count accurate.
 */
namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public class ControllerRequest : IControllerRequest
{
    private readonly BaseGauge _requestsGauge;

    public ControllerRequest()
    {
        _requestsGauge = new BaseGauge("current_requests_total", "Number of requests currently in progress.");
    }

    public void Start()
    {
        _requestsGauge.Increase();
    }

    public void Finish()
    {
        _requestsGauge.Decrease();
    }
}
