/*
 * Records one modification to an order item's product. It holds the affected item, an optional
 * replacement, the group it belongs to, its costs, quantity, free amount, a free-form value and a
 * sort position. It is a plain property bag with no serializer attributes, interfaces or version.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders
{
    public class OrderItemProductModification(
        Guid? itemId,
        string itemName,
        Guid? replacementId,
        string replacementName,
        Guid? groupId,
        string groupName,
        decimal cost,
        decimal materialCost,
        decimal totalCost,
        Quantity quantity,
        Quantity freeAmount,
        string modificationValue,
        SortPosition position)
    {
        /// <summary>
        /// Leaves ItemId, ReplacementId and GroupId null, which their nullable types allow.
        /// ItemName, ReplacementName, GroupName and ModificationValue are also left null, even
        /// though they are declared as non-nullable strings.
        /// </summary>
        public OrderItemProductModification() : this(
            default,
            default!,
            default,
            default!,
            default,
            default!,
            default,
            default,
            default,
            default!,
            default!,
            default!,
            default!) { }

        public Guid? ItemId { get; set; } = itemId;
        public string ItemName { get; set; } = itemName;
        public Guid? ReplacementId { get; set; } = replacementId;
        public string ReplacementName { get; set; } = replacementName;
        public Guid? GroupId { get; set; } = groupId;
        public string GroupName { get; set; } = groupName;
        public decimal Cost { get; set; } = cost;
        public decimal MaterialCost { get; set; } = materialCost;
        public decimal TotalCost { get; set; } = totalCost;
        public Quantity Quantity { get; set; } = quantity;
        public Quantity FreeAmount { get; set; } = freeAmount;
        public string ModificationValue { get; set; } = modificationValue;
        public SortPosition Position { get; set; } = position;
    }
}
