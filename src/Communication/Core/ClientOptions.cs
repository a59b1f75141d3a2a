/*
 * Core client settings: the shared base options plus one extra timeout.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core;

public class ClientOptions: BaseClientOptions
{
    public double AdyenTerminalRequestTimeOut { get; set; }
}
