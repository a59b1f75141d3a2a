/*
 * Asks for a wallet QR code for one check payment, naming provider, tenant, amount and QR type,
 * and is serialized with protobuf-net.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Queries.Qr;

[ProtoContract]
public class WalletQrQuery(WalletProviderTypes walletProviderType, Guid tenantId, decimal amount, Guid checkId, Guid paymentId, WalletQrTypes type)
{
    /// <summary>
    /// Used by protobuf-net to create the instance before it fills the properties through their
    /// private setters; any field missing from the payload keeps its default value.
    /// </summary>
    private WalletQrQuery(): this(default, default, default, default, default, default)
    {

    }

    [ProtoMember(1)]
    public WalletProviderTypes WalletProviderType { get; private set; } = walletProviderType;

    [ProtoMember(2)]
    public Guid TenantId { get; private set; } = tenantId;

    /// <summary>
    /// decimal is not a native protobuf type, so protobuf-net writes it in its own layout and the
    /// reading side must decode it the same way.
    /// </summary>
    [ProtoMember(3)]
    public decimal Amount { get; private set; } = amount;

    [ProtoMember(4)]
    public Guid CheckId { get; private set; } = checkId;

    [ProtoMember(5)]
    public Guid PaymentId { get; private set; } = paymentId;

    [ProtoMember(6)]
    public WalletQrTypes Type { get; private set; } = type;
}
