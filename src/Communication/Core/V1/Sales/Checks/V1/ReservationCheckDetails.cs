/*
 * Holds descriptive reservation data as six strings: booking type and package names, booking
 * channel, and a hotel system with its reservation id and room.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public class ReservationCheckDetails
{
    public ReservationCheckDetails(
        string bookingTypeName,
        string packageName,
        string bookingChannel,
        string hotelSystem,
        string hotelReservationId,
        string hotelRoom)
    {
        BookingTypeName = bookingTypeName;
        PackageName = packageName;
        BookingChannel = bookingChannel;
        HotelSystem = hotelSystem;
        HotelReservationId = hotelReservationId;
        HotelRoom = hotelRoom;
    }

    /// <summary>
    /// Nothing here gives the strings a default. Any string member absent from a message stays null
    /// after protobuf-net builds the object through this constructor.
    /// </summary>
    private ReservationCheckDetails()
    {
    }

    [ProtoMember(1)]
    public string BookingTypeName { get; private set; }

    [ProtoMember(2)]
    public string PackageName { get; private set; }

    [ProtoMember(3)]
    public string BookingChannel { get; private set; }

    [ProtoMember(4)]
    public string HotelSystem { get; private set; }

    [ProtoMember(5)]
    public string HotelReservationId { get; private set; }

    [ProtoMember(6)]
    public string HotelRoom { get; private set; }
}
