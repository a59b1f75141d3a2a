namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Flags values are distinct powers of two so they can be combined; for example POS | KDS is 9. New
/// members must use the next power, 64.
/// </summary>
[Flags]
public enum WebSocketClientTypes
{
    POS = 1,
    // ReSharper disable once InconsistentNaming
    AOW = 2,
    // ReSharper disable once InconsistentNaming
    AOA = 4,
    KDS = 8,
    Express = 16,
    Admin = 32
}
