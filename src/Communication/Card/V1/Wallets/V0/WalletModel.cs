/*
 * Carries one wallet's identity, ownership, dates, balance and flags between services as a
 * protobuf-net contract. The public constructor copies each argument into its property with no
 * checks, while the private constructor and private setters let protobuf-net build and fill an
 * instance during deserialization.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0;

[ProtoContract]
public class WalletModel
{
    public WalletModel(Guid id,
        Guid tenantId,
        Guid? customerId,
        string walletNumber,
        WalletNumberTypes walletNumberType,
        DateTime? soldDate,
        DateTime? expiryDate,
        Money balance,
        Guid? discountId,
        bool isActive,
        Guid? soldOutletId,
        Guid? taxId)
    {
        // Values are stored exactly as given; null strings, default Guids or expiry dates before
        // the sale date are not rejected here.
        Id = id;
        TenantId = tenantId;
        CustomerId = customerId;
        WalletNumber = walletNumber;
        WalletNumberType = walletNumberType;
        SoldDate = soldDate;
        ExpiryDate = expiryDate;
        Balance = balance;
        DiscountId = discountId;
        IsActive = isActive;
        SoldOutletId = soldOutletId;
        TaxId = taxId;
    }

    /// <summary>
    /// Serializer-only constructor; WalletNumber stays null if its field is missing from the
    /// payload.
    /// </summary>
    private WalletModel()
    {
    }

    /// <summary>
    /// Numbers 1 to 12 are the wire field ids; renumbering or reusing one breaks reading data
    /// written with the current numbering.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid? CustomerId { get; private set; }

    [ProtoMember(4)]
    public string WalletNumber { get; private set; }

    [ProtoMember(5)]
    public WalletNumberTypes WalletNumberType { get; private set; }

    [ProtoMember(6)]
    public DateTime? SoldDate { get; private set; }

    [ProtoMember(7)]
    public DateTime? ExpiryDate { get; private set; }

    [ProtoMember(8)]
    public Money Balance { get; private set; }

    [ProtoMember(9)]
    public Guid? DiscountId { get; private set; }

    [ProtoMember(10)]
    public bool IsActive { get; private set; }

    [ProtoMember(11)]
    public Guid? SoldOutletId { get; private set; }

    [ProtoMember(12)]
    public Guid? TaxId { get; private set; }
}
