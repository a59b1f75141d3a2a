/*
 * Describes one modification to a check item. It can name the original item, a replacement and a
 * group, and it records three separate cost amounts, two quantities, a free-text value and a sort
 * position.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

public class CheckItemProductModification
{
    /// <summary>
    /// Every argument is copied unchanged. The Guid? ids may be null when an item, replacement or
    /// group is absent.
    /// </summary>
    public CheckItemProductModification(Guid? itemId, string itemName, Guid? replacementId, string replacementName, Guid? groupId, string groupName, Money cost, Money materialCost, Money totalCost, Quantity quantity, Quantity freeAmount, string modificationValue, SortPosition position)
    {
        ItemId = itemId;
        ItemName = itemName;
        ReplacementId = replacementId;
        ReplacementName = replacementName;
        GroupId = groupId;
        GroupName = groupName;
        Cost = cost;
        MaterialCost = materialCost;
        TotalCost = totalCost;
        Quantity = quantity;
        FreeAmount = freeAmount;
        ModificationValue = modificationValue;
        Position = position;
    }

    /// <summary>
    /// The parameterless constructor leaves every reference and nullable property null, so a partly
    /// filled object is possible.
    /// </summary>
    public CheckItemProductModification() { }
    public Guid? ItemId { get; set; }
    public string ItemName { get; set; }
    public Guid? ReplacementId { get; set; }
    public string ReplacementName { get; set; }
    public Guid? GroupId { get; set; }
    public string GroupName { get; set; }
    public Money Cost { get; set; }
    public Money MaterialCost { get; set; }
    public Money TotalCost { get; set; }
    public Quantity Quantity { get; set; }
    public Quantity FreeAmount { get; set; }
    public string ModificationValue { get; set; }
    public SortPosition Position { get; set; }
}
