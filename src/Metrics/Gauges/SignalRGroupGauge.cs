/*
 * Keeps two gauges, one for hub connections and one for group memberships. Connect or Join raises
 * its gauge by one for the name given, and Disconnect or Leave lowers it by one, so the calls must
 * be paired.
 */
using Weltetor.Wildcat.Shared.Metrics.Background;


namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public class SignalRGroupGauge : ISignalRGroupGauge
{
    private readonly BaseGauge _gauge;
    private readonly BaseGauge  _connectionsGauge;
    
    public SignalRGroupGauge()
    {
        // Both gauges declare a single label named after the Hub member of ISignalRGroupMetric,
        // and every method passes its group argument with the change.
        _gauge = new BaseGauge("signalr_hub_group_connections", "Number of connections per group.",
            labels: [nameof(ISignalRGroupMetric.Hub).ToSnakeCase()]);
        _connectionsGauge = new BaseGauge("signalr_hub_connections", "Number of connections per hub.",
            labels: [nameof(ISignalRGroupMetric.Hub).ToSnakeCase()]);
    }

    public void Connect(string group)
    {
        _connectionsGauge.Increase(1, group);
    }


    public void Disconnect(string group)
    {
        _connectionsGauge.Decrease(1,  group);
    }


    public void Join(string group)
    {
        _gauge.Increase(1,  group);
    }

    public void Leave(string group)
    {
        _gauge.Decrease(1, group);
    }
}
