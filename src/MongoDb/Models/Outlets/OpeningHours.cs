/*
 * Immutable entry describing one set of opening hours for an outlet: its hours type, the hour
 * definition, the order format it applies to, a description, a sort position and whether it is the
 * default, plus creation and modification times. Outlet.OpeningHours holds a collection of these.
 * Each entry carries its own IsDefault flag, and nothing here limits how many entries in that
 * collection are marked as default.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Enums;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class OpeningHours : IDto
{
    [System.Text.Json.Serialization.JsonConstructor]
    public OpeningHours(
        Guid id,
        HoursTypes type,
        TOpenHourDefinition openHourDefinition,
        OrderFormats orderFormat,
        string description,
        SortPosition position,
        bool isDefault,
        DateTime created,
        DateTime modified
        )
    {
        Id = id;
        Type = type;
        OpenHourDefinition = openHourDefinition;
        OrderFormat = orderFormat;
        Description = description;
        Position = position;
        IsDefault = isDefault;
        Created = created;
        Modified = modified;
    }
    #region Properties
    public Guid Id { get; }
    public HoursTypes Type { get; }
    public TOpenHourDefinition OpenHourDefinition { get; }
    public OrderFormats OrderFormat { get; }
    public string Description { get; }
    public SortPosition Position { get; }
    public bool IsDefault { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    #endregion Properties
}
