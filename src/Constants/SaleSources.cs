using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Constants;

/// <summary>
/// Ids of the built-in sale sources, derived from their names so that every service computes the same id.
/// </summary>
public static class SaleSources
{
    public static readonly Guid OrderAppId = "OrderApp".ToDeterministicGuid();
    public static readonly Guid OrderWebId = "OrderWeb".ToDeterministicGuid();
    public static readonly Guid POSClientId = "POSClient".ToDeterministicGuid();
    public static readonly Guid ExpressClientId = "ExpressClient".ToDeterministicGuid();
    public static readonly Guid DeliverectId = "Deliverect".ToDeterministicGuid();
}
