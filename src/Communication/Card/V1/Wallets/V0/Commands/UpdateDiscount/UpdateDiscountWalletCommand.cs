/*
 * Protobuf-net request carrying a tenant ID and optional wallet, old discount and new discount IDs
 * for a discount update.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDiscount;

[ProtoContract]
public class UpdateDiscountWalletCommand(Guid tenantId, Guid? walletId, Guid? oldDiscountId, Guid? newDiscountId)
{
    private UpdateDiscountWalletCommand() : this(default, default, default, default)
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; } = tenantId;

    /// <summary>
    /// All three optional IDs are nullable, and a null one is simply not written to the stream.
    /// </summary>
    [ProtoMember(2)]
    public Guid? WalletId { get; private set; } = walletId;

    [ProtoMember(3)]
    public Guid? OldDiscountId { get; private set; } = oldDiscountId;

    [ProtoMember(4)]
    public Guid? NewDiscountId { get; private set; } = newDiscountId;
}
