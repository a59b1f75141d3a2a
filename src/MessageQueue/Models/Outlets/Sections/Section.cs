using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Tables;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Sections;

/// <summary>
///     Represents a single section associated with one of potentially many outlets in a real-world scenario that are
///     active for a tenant. This object contains information related to an section, for example it's name, id, and so
///     on. Additionally it contains the time an section was created and modified.
/// </summary>
[ProtoContract]
public class Section : IMessageQueueDto
{
    /// <summary>
    ///     Create a new instance of the <see cref="Section" /> type including all the needed dependencies.
    /// </summary>
    /// <param name="id">The unique id of that section object.</param>
    /// <param name="name">The name of the section.</param>
    /// <param name="tableMapActive">
    ///     <para>A value indicating whether the table map is active for the section.</para>
    ///     <para>
    ///         When active, the map layer shall be displayed on all clients, tables are associated with
    ///         <see cref="Table" /> instances of the same <see cref="Section" />, etc. Otherwise not.
    ///     </para>
    /// </param>
    /// <param name="position">
    ///     <para>
    ///         Defines the position of a row in relation to all rows at the current level. Sibling rows at a
    ///         certain level are strictly ordered ascending.
    ///     </para>
    ///     <para>
    ///         Users (administrators) can move things around and rearrange the order of rows if needed. The
    ///         position is an integer value and should not be implemented in such a way that gaps are
    ///         expected. However, <see cref="SortPosition.Spacing" /> can be used to jumpstart this
    ///         function.
    ///     </para>
    /// </param>
    /// <param name="outletId">The unique id of the outlet the section is for.</param>
    /// <param name="created">The date and time when the section was created.</param>
    /// <param name="modified">The date and time when the section was modified the last time.</param>
    public Section(
        Guid id,
        string name,
        bool tableMapActive,
        SortPosition position,
        Guid outletId,
        DateTime created,
        DateTime modified)
    {
        // Position is stored as given. Ordering among sibling sections and closing gaps are left
        // to the code that assigns positions.
        Id = id;
        Name = name;
        TableMapActive = tableMapActive;
        Position = position;
        OutletId = outletId;
        Created = created;
        Modified = modified;
    }

    /// <summary>
    ///     Create a new instance of the <see cref="Section" /> type and uses the default constructor to instantiate that
    ///     instance.
    ///     <br />
    ///     An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public Section()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    ///     Gets the unique identifier of this section.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    ///     Gets the name of the section.
    /// </summary>
    [ProtoMember(2)]
    public string Name { get; set; }

    /// <summary>
    ///     <para>A value indicating whether the table map is active for the section.</para>
    ///     <para>
    ///         When active, the map layer shall be displayed on all clients, tables are associated with
    ///         <see cref="Table" /> instances of the same Section, etc. Otherwise not.
    ///     </para>
    /// </summary>
    [ProtoMember(3)]
    public bool TableMapActive { get; set; }

    /// <summary>
    ///     Gets the <see cref="Position" />.
    /// </summary>
    [ProtoMember(4)]
    public SortPosition Position { get; set; }

    /// <summary>
    ///     Gets the unique identifier of the outlet this section is for.
    /// </summary>
    [ProtoMember(5)]
    public Guid OutletId { get; set; }

    /// <summary>
    ///     Gets the date and time when the section was created.
    /// </summary>
    [ProtoMember(6)]
    public DateTime Created { get; set; }

    /// <summary>
    ///     Gets the date and time when the section was modified the last time.
    /// </summary>
    [ProtoMember(7)]
    public DateTime Modified { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => new Version(1, 0);
}
