namespace Weltetor.Wildcat.Shared.AuditLogs;

/// <summary>
/// Marks the models an audit log is built into (the constraint of IAuditLogDtoable).
/// </summary>
public interface IAuditLogDto
{
}
