/*
 * Notification channels numbered 1 to 3, with Unknown 0 as the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum NotificationTypes
{
  Unknown = 0,
  Email = 1,
  SMS = 2,
  Push = 3
}
