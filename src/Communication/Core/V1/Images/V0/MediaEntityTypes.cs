/*
 * Entity kinds media can belong to.
 */
namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0;

public enum MediaEntityTypes
{
    /// <summary>
    /// Value 0, so an unset field reads as Unknown.
    /// </summary>
    Unknown,
    Outlet,
    Product,
    ExpressBanner,
}
