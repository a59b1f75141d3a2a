using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.WayOfPayments;

/// <summary>
/// A way of payment nested under another, with its own per-outlet settings.
/// </summary>
public class SubWayOfPayment : IDto
{
    [JsonConstructor]
    public SubWayOfPayment(IReadOnlyCollection<WayOfPaymentOutletSettings> outletSettings)
    {
        OutletSettings = outletSettings;
    }

    public IReadOnlyCollection<WayOfPaymentOutletSettings> OutletSettings { get; }
}
