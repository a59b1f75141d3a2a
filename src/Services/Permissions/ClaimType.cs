/*
 * Bit flags for claim levels: Tenant | Outlet gives 3, and Unknown (0) sets no flag.
 */
namespace Weltetor.Wildcat.Shared.Services.Permissions;

[Flags]
public enum ClaimType
{
    Unknown = 0,
    Tenant = 1,
    Outlet = 2
}
