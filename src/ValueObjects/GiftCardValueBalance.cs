/*
 * Computes the spendable gift card amount on a local date from the stored balance, the original
 * value's expiry and restored values that each carry their own expiry.
 */
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.ValueObjects;

public static class GiftCardValueBalance
{
    public static Money? Available(
        Money? balance,
        DateTime? originalExpiry,
        IEnumerable<RestoredGiftCardValue?> restoredValues,
        DateTime localDate)
    {
        if (balance == null)
        {
            return null;
        }

        // Restored values must fit within what is left of the balance, so together they never
        // exceed it.
        var restoredContribution = 0m;
        var activeRestored = 0m;

        foreach (var value in restoredValues ?? Array.Empty<RestoredGiftCardValue?>())
        {
            // Invalid restored value data yields a zero balance so corrupt data
            // cannot escape through the authenticated storefront reads.
            if (value?.RemainingAmount == null ||
                value.RemainingAmount.CurrencyCode != balance.CurrencyCode ||
                value.RemainingAmount.IsNegative ||
                value.RemainingAmount.Amount > balance.Amount - restoredContribution)
            {
                return Money.Zero(balance.CurrencyCode);
            }

            restoredContribution += value.RemainingAmount.Amount;

            // Only restored values that have not yet expired remain usable.
            if (!value.ValidUntil.HasValue || value.ValidUntil.Value.Date >= localDate.Date)
            {
                activeRestored += value.RemainingAmount.Amount;
            }
        }

        // Example: balance 100, restored 30 unexpired and 20 expired, original expired gives 0 +
        // 30 = 30; with the original unexpired, 50 + 30 = 80. Expiry on the local date itself
        // still counts as valid.
        var originalContribution = originalExpiry.HasValue &&
                                   originalExpiry.Value.Date < localDate.Date
            ? 0m
            : balance.Amount - restoredContribution;

        return new Money(
            Math.Max(0, originalContribution + activeRestored),
            balance.CurrencyCode);
    }
}
