namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

/// <summary>
/// Tracks WebSocket connections per SignalR hub. Exposed to Prometheus as
/// signalr_hub_connections{hub="name"}.
/// </summary>
public class SignalRHubGauge : ISignalRHubGauge
{
    private readonly BaseGauge _gauge;

    public SignalRHubGauge()
    {
        // Registers the "hub" label name. Every call below must pass exactly one hub value.
        _gauge = new BaseGauge("signalr_hub_connections", "Number of connections per hub.", "hub");
    }

    public void Connect(string hub)
    {
        _gauge.Increase(1, hub);
    }

    public void Disconnect(string hub)
    {
        _gauge.Decrease(1, hub);
    }
}
