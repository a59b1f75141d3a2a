/*
 * Serial handshake modes; None is zero, and RequestToSendXOnXOff names both methods together.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects;

public enum Handshake
{
    None,
    XOnXOff,
    RequestToSend,
    RequestToSendXOnXOff
}
