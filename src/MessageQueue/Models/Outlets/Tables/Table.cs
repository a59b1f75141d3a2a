using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Tables;

/// <summary>
///     Represents a single table associated with one of potentially many outlets in a real-world scenario that are
///     active for a tenant. This object contains information related to an table, for example it's section id, name, id,
///     and so on. Additionally it contains the time an table was created, modified, and if applicable, when it moved to
///     the bin.
/// </summary>
[ProtoContract]
public class Table : IMessageQueueDto
{
    /// <summary>
    ///     Create a new instance of the <see cref="Table" /> type including all the needed dependencies.
    /// </summary>
    /// <param name="id">The unique id of the table.</param>
    /// <param name="created">The date and time when the table was created.</param>
    /// <param name="modified">The date and time when the table was modified the last time.</param>
    /// <param name="outletId">The unique id of the outlet the table is in.</param>
    /// <param name="number">The number of the table. Unique within the outlet.</param>
    /// <param name="availableForTableOrder">
    ///     A value indicating if the the table can be used for a
    ///     table order.
    /// </param>
    /// <param name="sectionId">
    ///     (Optional) The unique id of the section the table is associated with, it may be
    ///     <see langword="null" /> since it is optional.
    /// </param>
    /// <param name="deleted">
    ///     The UTC timestamp this table was moved to the bin, or <see langword="null" /> if it is not
    ///     moved to the bin.
    /// </param>
    /// <param name="externalId">Gets the external identifier.  This ID must be unique per Outlet.</param>
    public Table(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        int number,
        bool availableForTableOrder,
        Guid? sectionId,
        DateTime? deleted,
        string externalId)
    {
        // Values are stored as given. Uniqueness of Number and ExternalId within an outlet is not
        // enforced here.
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        Number = number;
        AvailableForTableOrder = availableForTableOrder;
        SectionId = sectionId;
        Deleted = deleted;
        ExternalId = externalId;
    }

    /// <summary>
    ///     Create a new instance of the <see cref="Table" /> type and uses the default constructor to instantiate that
    ///     instance.
    ///     <br />
    ///     An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public Table()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    ///     The unique identifier of this table.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    ///     Gets the date and time when the table was created.
    /// </summary>
    [ProtoMember(2)]
    public DateTime Created { get; set; }

    /// <summary>
    ///     Gets the date and time when the table was modified the last time.
    /// </summary>
    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    /// <summary>
    ///     Gets the unique identifier of the outlet this table is in.
    /// </summary>
    [ProtoMember(4)]
    public Guid OutletId { get; set; }

    /// <summary>
    ///     Gets the number of the table. Unique within the outlet.
    /// </summary>
    [ProtoMember(5)]
    public int Number { get; set; }

    /// <summary>
    ///     Gets a value indicating if the the table can be used for a table order.
    /// </summary>
    [ProtoMember(6)]
    public bool AvailableForTableOrder { get; set; }

    /// <summary>
    ///     Gets the (optional) unique id of the section the table is associated with, it may be
    ///     <see langword="null" /> since it is optional.
    /// </summary>
    [ProtoMember(7)]
    public Guid? SectionId { get; set; }

    /// <summary>
    ///     Gets the UTC timestamp this table was moved to the bin, or <see langword="null" /> if it is not moved to the
    ///     bin.
    /// </summary>
    [ProtoMember(8)]
    public DateTime? Deleted { get; set; }

    /// <summary>
    ///     Gets the external identifier.  This ID must be unique per Outlet.
    /// </summary>
    [ProtoMember(9)]
    public string ExternalId { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => new Version(1, 0);
}
