using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Wallets;

/// <summary>
/// Queue form of a wallet, carried by the wallet events. The tree names it but does not hold it; no
/// member of it is read here.
/// </summary>
[ProtoContract]
public class Wallet
{
}
