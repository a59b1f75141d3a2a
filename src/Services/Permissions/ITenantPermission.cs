/*
 * Permission input scoped to one tenant through TenantId.
 */
using System;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

#pragma warning disable CA1708
#pragma warning disable S1104
public interface ITenantPermission : IBasePermission
{
    public Guid TenantId { get; }
}
