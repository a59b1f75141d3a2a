/*
 * Read-only protobuf-net message describing one modification line: a text label, optional
 * ingredient, replacement and add-on group ids each next to a display name, two decimal amounts, a
 * position and three Money values. All thirteen members are set only by the public constructor or,
 * through the private constructor and setters, by deserialization.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class ModificationModel
{
    public ModificationModel(
        string modification,
        Guid? ingredientId,
        string name,
        Guid? replaceId,
        string replacementName,
        Guid? addOnGroupId,
        string addOnGroupName,
        decimal quantity,
        decimal freeAmount,
        Money cost,
        Money totalCost,
        int position,
        Money materialCost)
    {
        Modification = modification;
        IngredientId = ingredientId;
        Name = name;
        ReplaceId = replaceId;
        ReplacementName = replacementName;
        AddOnGroupId = addOnGroupId;
        AddOnGroupName = addOnGroupName;
        Quantity = quantity;
        FreeAmount = freeAmount;
        Cost = cost;
        TotalCost = totalCost;
        Position = position;
        MaterialCost = materialCost;
    }

    /// <summary>
    /// Gives protobuf-net a parameterless constructor, since the public one demands all thirteen
    /// values.
    /// </summary>
    private ModificationModel() { }

    [ProtoMember(1)]
    public string Modification { get; private set; }
    [ProtoMember(2)]
    public Guid? IngredientId { get; private set; }
    [ProtoMember(3)]
    public string Name { get; private set; }
    /// <summary>
    /// The id properties are nullable, so an absent reference travels as no field at all rather
    /// than as an empty Guid.
    /// </summary>
    [ProtoMember(4)]
    public Guid? ReplaceId { get; private set; }
    [ProtoMember(5)]
    public string ReplacementName { get; private set; }
    [ProtoMember(6)]
    public Guid? AddOnGroupId { get; private set; }
    [ProtoMember(7)]
    public string AddOnGroupName { get; private set; }
    /// <summary>
    /// Quantity and FreeAmount are not nullable, so a message that omits them reads back as 0.
    /// </summary>
    [ProtoMember(8)]
    public decimal Quantity { get; private set; }
    [ProtoMember(9)]
    public decimal FreeAmount { get; private set; }
    [ProtoMember(10)]
    public Money Cost { get; private set; }
    [ProtoMember(11)]
    public Money TotalCost { get; private set; }
    [ProtoMember(12)]
    public int Position { get; private set; }
    [ProtoMember(13)]
    public Money MaterialCost { get; private set; }
}
