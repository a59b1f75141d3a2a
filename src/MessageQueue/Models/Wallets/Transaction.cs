using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Wallets;

/// <summary>
/// Queue form of a wallet transaction, carried by <c>WalletRevenueEvent</c>. The tree names it but
/// does not hold it; no member of it is read here.
/// </summary>
[ProtoContract]
public class Transaction
{
}
