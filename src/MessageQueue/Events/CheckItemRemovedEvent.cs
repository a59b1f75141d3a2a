/*
 * Carries an outlet id and lists of check items and check metadata as a protobuf-net contract. It
 * reports version 1.0 and the first item's version, so BaseEvent.GetHighestVersion returns the
 * greater of the two.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events;

[ProtoContract]
public class CheckItemRemovedEvent : BaseEvent
{
    // Needed for protobuf-net
    public CheckItemRemovedEvent()
    {
    }
    
    public CheckItemRemovedEvent(Guid outletId, List<CheckItem> items, List<CheckMetadata> metadata)
    {
        OutletId = outletId;
        Items = items;
        Metadata = metadata;
    }

    [ProtoMember(1)]
    public Guid OutletId { get; set; }

    [ProtoMember(2)]
    public List<CheckItem> Items { get; set; }

    [ProtoMember(3)]
    public List<CheckMetadata> Metadata { get; set; }

    #region Versioning Implementation

    /// <inheritdoc />
    public override Version GetDtoVersion() => new(1, 0);

    /// <inheritdoc />
    protected override IEnumerable<Version> GetSubVersions()
    {
        // Only the first item's version is reported. The iterator is lazy, so an empty Items list
        // makes First throw InvalidOperationException when GetHighestVersion enumerates it, and a
        // null list throws as well.
        yield return Items.First().GetDtoVersion();
    }
    
    #endregion
}
