/*
 * Protobuf-net request to top up a wallet by a total amount, tied to an outlet, check and payment
 * and tagged with the provider type.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp;

[ProtoContract]
public class TopUpWalletCommand(Guid outletId, Guid checkId, Guid paymentId, ValueObjects.Money totalAmount, WalletProviderTypes walletProviderType)
{
    /// <summary>
    /// TotalAmount is the only reference parameter and gets default!, so it is null on the
    /// serializer's instance until tag 4 is read.
    /// </summary>
    private TopUpWalletCommand() : this(default, default, default, default!, default)
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; } = outletId;

    [ProtoMember(2)]
    public Guid CheckId { get; private set; } = checkId;

    [ProtoMember(3)]
    public Guid PaymentId { get; private set; } = paymentId;

    [ProtoMember(4)]
    public ValueObjects.Money TotalAmount { get; private set; } = totalAmount;

    [ProtoMember(5)]
    public WalletProviderTypes WalletProviderType { get; private set; } = walletProviderType;
}
