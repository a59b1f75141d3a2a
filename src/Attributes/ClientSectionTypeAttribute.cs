using Weltetor.Wildcat.Shared.Models.Permissions;

namespace Weltetor.Wildcat.Shared.Attributes;

/// <summary>
/// Indicates the client section type that a permission is applicable for.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ClientSectionTypeAttribute(PermissionClientSectionTypes sectionType) : Attribute
{
    /// <summary>
    /// Read from the permission enum field it tags; only fields can carry it.
    /// </summary>
    public PermissionClientSectionTypes SectionType { get; } = sectionType;
}
