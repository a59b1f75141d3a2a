/*
 * Client kinds for permissions; numbering differs from the section enum, so POS is 1 here and 2
 * there.
 */
namespace Weltetor.Wildcat.Shared.Models.Permissions;

public enum PermissionClientTypes
{
	Cloud = 0,
	POS = 1,
	Ordermanager = 2,
	Express = 3,
	KDS = 4,
}
