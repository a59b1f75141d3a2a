/*
 * Attribute placed on fields to tag each one with an AuditLogGroupTypes group value.
 */
namespace Weltetor.Wildcat.Shared.AuditLogs;

[AttributeUsage(AttributeTargets.Field)]
public class GroupType : Attribute
{
    public GroupType(AuditLogGroupTypes groupType)
    {
        Group = groupType;
    }

    public AuditLogGroupTypes Group { get; }
}
