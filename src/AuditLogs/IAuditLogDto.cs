using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.AuditLogs;

/// <summary>
/// Marks a model carried inside an audit-log event.
/// </summary>
public interface IAuditLogDto : IDto
{
}
