/*
 * Permission input scoped to one outlet, extending IBasePermission with OutletId.
 */
using System;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

#pragma warning disable CA1708
#pragma warning disable S1104
public interface IOutletPermission : IBasePermission
{
    public Guid OutletId { get; }
}
