/*
 * Result of a wallet payment: the transaction ID, the provider type that handled it and a failure
 * code string.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment;

[ProtoContract]
public class CreatePaymentWalletInfo(string transactionId, WalletProviderTypes walletType, string failureCode)
{
    private CreatePaymentWalletInfo() : this(default!, default, default!)
    {
    }

    [ProtoMember(1)]
    public string TransactionId { get; private set; } = transactionId;

    [ProtoMember(2)]
    public WalletProviderTypes WalletType { get; private set; } = walletType;

    /// <summary>
    /// Declared non-nullable, yet the serializer's constructor sets it to null and a missing tag
    /// leaves it so; check for null before use.
    /// </summary>
    [ProtoMember(3)]
    public string FailureCode { get; private set; } = failureCode;
}
