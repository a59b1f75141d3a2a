/*
 * Carries one menu tree item's placement for the message queue, serialized by protobuf-net: its
 * optional branch id, a background colour string and a sort position.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.MenuTrees;

[ProtoContract]
public class MenuTreeItem : IMessageQueueDto
{
    public MenuTreeItem(
        Guid id,
        Guid? menuTreeBranchId,
        string backgroundColor,
        SortPosition position)
    {
        Id = id;
        MenuTreeBranchId = menuTreeBranchId;
        BackgroundColor = backgroundColor;
        Position = position;
    }

    public MenuTreeItem()
    {
        // Needed for protobuf serialization
    }
    
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    /// Nullable; a null id is sent by omitting the field and reads back as null.
    /// </summary>
    [ProtoMember(2)]
    public Guid? MenuTreeBranchId { get; set; }
    
    [ProtoMember(3)]
    public string BackgroundColor { get; set; }

    [ProtoMember(4)]
    public SortPosition Position { get; set; }

    public Version GetDtoVersion() => new(1,0);
}
