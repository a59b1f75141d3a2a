/*
 * Describes one product variant within an upsell group, with its price, a HasOwnPrice flag and a
 * sort position, each fixed at construction.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.UpsellGroups;

public class UpsellGroupProduct : IDto
{
    /// <summary>
    /// System.Text.Json builds instances through this constructor, binding parameters to properties
    /// by name.
    /// </summary>
    [JsonConstructor]
    public UpsellGroupProduct(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid productId,
        Guid variantId,
        PricePerUnitMoney price,
        bool hasOwnPrice,
        SortPosition position)
    {
        Id = id;
        Created = created;
        Modified = modified;
        ProductId = productId;
        VariantId = variantId;
        Price = price;
        HasOwnPrice = hasOwnPrice;
        Position = position;
    }

    public Guid Id { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    public Guid ProductId { get; }

    public Guid VariantId { get; }

    public PricePerUnitMoney Price { get; }

    /// <summary>
    /// HasOwnPrice and Price are stored independently; the constructor does not check one against
    /// the other.
    /// </summary>
    public bool HasOwnPrice { get; }

    public SortPosition Position { get; }
}
