using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Printing;

/// <summary>
/// Header that is present on top of each print of a <c>PrintEvent</c>. The tree names it but does
/// not hold it; no member of it is read here.
/// </summary>
[ProtoContract]
public class PrintHeaderInfo
{
}
