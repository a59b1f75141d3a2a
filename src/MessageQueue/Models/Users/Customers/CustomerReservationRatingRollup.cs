/*
 * Running rating totals for a customer at one tenant and outlet: a count and a sum of ratings, and
 * the time of the latest rating.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;

[ProtoContract]
public class CustomerReservationRatingRollup
{
    public CustomerReservationRatingRollup(Guid tenantId, Guid outletId, int count, int sum, DateTime lastRatedAt)
    {
        TenantId = tenantId;
        OutletId = outletId;
        Count = count;
        Sum = sum;
        LastRatedAt = lastRatedAt;
    }

    public CustomerReservationRatingRollup() { }

    [ProtoMember(1)]
    public Guid TenantId { get; set; }

    [ProtoMember(2)]
    public Guid OutletId { get; set; }

    /// <summary>
    /// Only count and sum are stored, so an average is Sum divided by Count; for example, Count 2
    /// and Sum 9 give 4.5, and with Count 0 there is no average.
    /// </summary>
    [ProtoMember(3)]
    public int Count { get; set; }

    [ProtoMember(4)]
    public int Sum { get; set; }

    [ProtoMember(5)]
    public DateTime LastRatedAt { get; set; }
}
