/*
 * Holds the star count and rating time hung on Reservation.Rating; ReservationRatedEvent carries
 * the same two values plus ids and a comment flag.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Reservations;

[ProtoContract]
public class ReservationRating
{
    public ReservationRating(int stars, DateTime ratedAt)
    {
        Stars = stars;
        RatedAt = ratedAt;
    }

    public ReservationRating() { }

    [ProtoMember(1)]
    public int Stars { get; set; }

    [ProtoMember(2)]
    public DateTime RatedAt { get; set; }
}
