/*
 * One shared object instance, created once, for use as a lock target.
 */
namespace Weltetor.Wildcat.Shared.Constants
{
    public static class SharedLockObjects
    {
        public static readonly object FirebaseCreateAppLock = new();
    }
}
