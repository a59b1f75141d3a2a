/*
 * Records a favourite product for a tenant user at one outlet and menu tree item, with an optional
 * background colour string. Unlike its sibling classes it has no Id, and it carries only the
 * Newtonsoft.Json constructor attribute.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers;

public class TenantUserProductFavourite : IDto
{
    [Newtonsoft.Json.JsonConstructor]
    public TenantUserProductFavourite(
        Guid productId, 
        string? backgroundColor,
        Guid outletId, 
        Guid menuTreeItemId)
    {
        ProductId = productId;
        BackgroundColor = backgroundColor;
        OutletId = outletId;
        MenuTreeItemId = menuTreeItemId;
    }

    public Guid ProductId { get; }

    public string? BackgroundColor { get; }

    public Guid OutletId { get; }

    public Guid MenuTreeItemId { get; }
}
