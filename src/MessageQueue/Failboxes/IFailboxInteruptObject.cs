/*
 * Single-method contract with an Interrupt call taking no arguments and returning nothing.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes;

public interface IFailboxInteruptObject
{
    void Interrupt();
}
