/*
 * Admin roles numbered by declaration order: Viewer 0, Editor 1, SuperAdmin 2.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum AdminRoles
{
  Viewer,
  Editor,
  SuperAdmin
}
