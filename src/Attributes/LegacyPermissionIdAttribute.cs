namespace Weltetor.Wildcat.Shared.Attributes;

/// <summary>
/// The legacy unique ID of the permission.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LegacyPermissionIdAttribute : Attribute
{
    public LegacyPermissionIdAttribute(string id)
    {
        // Guid.Parse throws on a malformed string, failing when the attribute is read.
        Id = Guid.Parse(id);
    }

    public Guid Id { get; }
}
