/*
 * Describes a prepaid wallet on a sale: its id, number and number type, a draft wallet id,
 * discount, customer and guest-group ids, a customer snapshot, a new-customer flag, a linking
 * wallet number and a balance. The id, number, number type, customer info and linking number
 * cannot change after construction. The draft wallet id, discount id, customer id, flag and
 * balance have setter methods, and the JSON constructor assigns the last four through those same
 * setters. Equals is not overridden, so equality is by reference.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Wallets;

public class WalletMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public WalletMetadata(
        string id,
        string prepaidWalletNumber,
        WalletNumberTypes prepaidWalletNumberType,
        Guid? draftPrepaidWalletId,
        Guid? discountId,
        Guid? customerId,
        CustomerSlimInfo customerInfo,
        bool isNewCustomer,
        string linkingWalletnumber,
        Money balance,
        Guid? customerGuestGroupId)
    {
        Id = id;
        PrepaidWalletNumber = prepaidWalletNumber;
        PrepaidWalletNumberType = prepaidWalletNumberType;
        DraftPrepaidWalletId = draftPrepaidWalletId;
        SetDiscountId(discountId);
        SetCustomerId(customerId);
        CustomerInfo = customerInfo;
        SetIsNewCustomer(isNewCustomer);
        LinkingWalletnumber = linkingWalletnumber;
        SetBalance(balance);
        CustomerGuestGroupId = customerGuestGroupId;
    }

    /// <summary>
    /// Sets only the wallet number, so every other property keeps its type's default value, and the
    /// number type takes the enum's zero value.
    /// </summary>
    public WalletMetadata(string prepaidWalletNumber)
    {
        PrepaidWalletNumber = prepaidWalletNumber;
    }

    public string Id { get; }
    public string PrepaidWalletNumber { get; }
    public WalletNumberTypes PrepaidWalletNumberType { get; }
    public Guid? DraftPrepaidWalletId { get; private set; }
    public Guid? DiscountId { get; private set; }
    public Guid? CustomerId { get; private set; }
    public CustomerSlimInfo CustomerInfo { get; }
    public bool IsNewCustomer { get; private set; }
    public string LinkingWalletnumber { get; }
    public Money Balance { get; private set; }
    /// <summary>
    /// Has no public setter method, so only the JSON constructor assigns it.
    /// </summary>
    public Guid? CustomerGuestGroupId { get; private set; }

    public void SetDraftPrepaidWalletId(Guid? walletId)
    {
        DraftPrepaidWalletId = walletId;
    }

    public void SetCustomerId(Guid? customerId)
    {
        CustomerId = customerId;
    }

    public void SetDiscountId(Guid? discountId)
    {
        DiscountId = discountId;
    }

    public void SetIsNewCustomer(bool isNewCustomer)
    {
        IsNewCustomer = isNewCustomer;
    }

    public void SetBalance(Money balance)
    {
        Balance = balance;
    }

    public string GetMetadataType()
    {
        return "Wallet";
    }
}
