using System;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// Role an image plays, stored as a lowercase string value.
/// </summary>
[ProtoContract]
public class MediaRole : ValueObject<MediaRole>
{
    /// <summary>
    /// These fields are initialized in textual order, but they reference constants, which are
    /// compile-time values, so the order is safe.
    /// </summary>
    public static readonly MediaRole Unknown = new(UnknownValue);
    public static readonly MediaRole Logo = new(LogoValue);
    public static readonly MediaRole Banner = new(BannerValue);
    public static readonly MediaRole ProductImage = new(ProductImageValue);
    public static readonly MediaRole ExpressHomepageOption1 = new(ExpressHomepageOption1Value);
    public static readonly MediaRole ExpressHomepageOption2 = new(ExpressHomepageOption2Value);
    public static readonly MediaRole ReceiptLogo = new(ReceiptLogoValue);

    private const string UnknownValue = "unknown";
    private const string LogoValue = "logo";
    private const string BannerValue = "banner";
    private const string ProductImageValue = "product-image";
    private const string ExpressHomepageOption1Value = "express-homepage-1";
    private const string ExpressHomepageOption2Value = "express-homepage-2";
    private const string ReceiptLogoValue = "receipt-logo";

    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public MediaRole(string value)
    {
        // Any string is accepted here; only FromString restricts input to the known roles.
        Value = value;
    }

    private MediaRole()
    {
    }

    [ProtoMember(1)]
    public string Value { get; private set; }

    public static MediaRole FromString(string value)
    {
        // Matching is exact and case-sensitive, so "Logo" throws; unknown text throws rather than
        // mapping to Unknown.
        return value switch
        {
            UnknownValue => Unknown,
            LogoValue => Logo,
            BannerValue => Banner,
            ProductImageValue => ProductImage,
            ExpressHomepageOption1Value => ExpressHomepageOption1,
            ExpressHomepageOption2Value => ExpressHomepageOption2,
            ReceiptLogoValue => ReceiptLogo,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Checks whether an admin is required to update this media role for the given entity type.
    /// </summary>
    /// <param name="entityType">The type of entity.</param>
    /// <returns>True if AdminPermission is required; false if OutletAdminPermission is sufficient.</returns>
    public bool IsAdminPermissionRequired(MediaEntityTypes entityType)
    {
        // Logo, banner and receipt logo need an admin only on an outlet; every other combination
        // returns false.
        return Value switch
        {
            LogoValue => entityType == MediaEntityTypes.Outlet,
            BannerValue => entityType == MediaEntityTypes.Outlet,
            ReceiptLogoValue => entityType == MediaEntityTypes.Outlet,
            _ => false
        };
    }

    /// <summary>
    /// Checks whether this media role is valid for the specified entity type.
    /// </summary>
    /// <param name="entityType">The type of entity this media will be associated with.</param>
    /// <returns>True if this media role can be assigned to the entity type, false otherwise.</returns>
    public bool IsValidForEntityType(MediaEntityTypes entityType)
    {
        // Banner is the only role allowed on two entity types. Unknown or unrecognized values are
        // never valid.
        return Value switch
        {
            LogoValue => entityType == MediaEntityTypes.Outlet,
            BannerValue => entityType == MediaEntityTypes.Outlet || entityType == MediaEntityTypes.GiftCardAddOn,
            ProductImageValue => entityType == MediaEntityTypes.Product,
            ExpressHomepageOption1Value => entityType == MediaEntityTypes.Outlet,
            ExpressHomepageOption2Value => entityType == MediaEntityTypes.Outlet,
            ReceiptLogoValue => entityType == MediaEntityTypes.Outlet,
            _ => false
        };
    }

    /// <summary>
    /// Returns the media role as a string.
    /// </summary>
    /// <returns>The media role.</returns>
    public override string ToString()
    {
        return Value;
    }

    public override MediaRole CopyOf()
    {
        return new MediaRole(Value);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Value;
    }
}
