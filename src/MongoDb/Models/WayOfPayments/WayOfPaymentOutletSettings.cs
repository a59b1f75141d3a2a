/*
 * Holds one outlet's settings for a way of payment: up to three account ids, voucher tracking,
 * five free-form custom strings and an availability flag. GetAccountIds reduces the three optional
 * account ids to a set, which WayOfPayment merges across outlets.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.WayOfPayments;

public class WayOfPaymentOutletSettings : IDto
{
    [JsonConstructor]
    public WayOfPaymentOutletSettings(
        Guid id,
        Guid outletId,
        Guid? accountId,
        VoucherTracking voucherTracking,
        Guid? feeAccountId,
        Guid? payoutAccountId,
        string? custom1,
        string? custom2,
        string? custom3,
        string? custom4,
        string? custom5,
        bool isAvailable)
    {
        Id = id;
        OutletId = outletId;
        AccountId = accountId;
        VoucherTracking = voucherTracking;
        FeeAccountId = feeAccountId;
        PayoutAccountId = payoutAccountId;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
        IsAvailable = isAvailable;
    }

    public Guid Id { get; }

    public Guid OutletId { get; }

    public Guid? AccountId { get; }

    public VoucherTracking VoucherTracking { get; }

    public Guid? FeeAccountId { get; }

    public Guid? PayoutAccountId { get; }

    public string? Custom1 { get; }

    public string? Custom2 { get; }

    public string? Custom3 { get; }

    public string? Custom4 { get; }

    public string? Custom5 { get; }

    public bool IsAvailable { get; }

    /// <summary>
    /// Adds each of AccountId, FeeAccountId and PayoutAccountId that has a value, so the set holds
    /// zero to three ids. Because it is a set, equal ids count once: for example, AccountId and
    /// FeeAccountId both X with PayoutAccountId null gives {X}. A new set is returned on every
    /// call.
    /// </summary>
    public HashSet<Guid> GetAccountIds()
    {
        HashSet<Guid> accountIds = [];
        if (AccountId.HasValue)
        {
            accountIds.Add(AccountId.Value);
        }

        if (FeeAccountId.HasValue)
        {
            accountIds.Add(FeeAccountId.Value);
        }

        if (PayoutAccountId.HasValue)
        {
            accountIds.Add(PayoutAccountId.Value);
        }

        return accountIds;
    }
}
