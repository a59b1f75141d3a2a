/*
 * Carries a guest id, a way-of-payment id and a list of rooms, and tags itself "Omniboost". Rooms
 * is exposed as the mutable list itself, so callers can add or remove rooms although the property
 * cannot be reassigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Omniboost;

public class OmniboostMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public OmniboostMetadata(Guid guestId, Guid wayOfPaymentId, List<Room> rooms)
    {
        GuestId = guestId;
        WayOfPaymentId = wayOfPaymentId;
        // A null list becomes empty, so Equals always has a list on each side for SequenceEqual.
        Rooms = rooms ?? [];
    }

    public Guid GuestId { get; }
    public Guid WayOfPaymentId { get; }
    public List<Room> Rooms { get; }

    /// <summary>
    /// Rooms must match in the same order, compared by Room.Equals.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is OmniboostMetadata omniboostMetadata && omniboostMetadata.GuestId.Equals(GuestId) &&
            omniboostMetadata.WayOfPaymentId.Equals(WayOfPaymentId) &&
            omniboostMetadata.Rooms.SequenceEqual(Rooms);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public string GetMetadataType()
    {
        return "Omniboost";
    }
}

/// <summary>
/// A room id and name. Equality needs both to match, with the name compared case-sensitively.
/// </summary>
public class Room
{
    [Newtonsoft.Json.JsonConstructor]
    public Room(Guid id, string name)
    {
        Id = id;
        Name = name;
    }

    public Guid Id { get; }
    public string Name { get; }

    public override bool Equals(object? obj)
    {
        return obj is Room room && room.Id.Equals(Id) &&
            room.Name.Equals(Name);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
