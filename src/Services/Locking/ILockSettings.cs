/*
 * Lock configuration holding one integer limit, MaxAwaiters.
 */
namespace Weltetor.Wildcat.Shared.Services.Locking;

public interface ILockSettings
{
    public int MaxAwaiters { get; }
}
