/*
 * Checks the money, tax and quantity arithmetic of the shared value objects: splitting a gross
 * amount into net and tax, rounding, currency agreement when adding, and which tax rates and empty
 * tax sets are refused.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.ValueObjects;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Foundation;

public class MoneyMathTests
{
    [Fact]
    public void Tax_split_and_rounding_of_a_receipt_line()
    {
        // 125 × 2 gives a gross line of 250 SEK.
        var line = new Money(125m, CurrencyCode.SEK) * 2m;
        var taxes = new TaxAmounts(new[] { new TaxValue(25m) });

        // With one 25% rate, 250 / 1.25 = 200 net, which leaves 50 of tax.
        Assert.Equal(200m, taxes.GetAmountExclTaxMoney(line).Amount);
        Assert.Equal(new Money(50m, "SEK"), taxes.GetTaxAmountMoney(line));
        Assert.Equal(2.34m, 2.345m.MoneyRound());
        // Cash rounding to whole SEK takes 12.5 down to 12, while EUR keeps cents and accepts a
        // lowercase code.
        Assert.Equal(12m, 12.5m.CashRound(CurrencyCode.SEK));
        Assert.Equal(12.34m, 12.345m.CashRound(new CurrencyCode("eur")));
        Assert.Equal(new Money(12m, "SEK"), new Money(12.4m, "SEK").CashRound());
        Assert.Equal(3.5m, new[] { Quantity.One, Quantity.Two, new Quantity(0.5m) }.Sum().Value);
        // A third past 28 digits is cut to the same digits whatever its sign.
        Assert.Equal(-new Money(1m / 3m, "SEK").Amount, new Money(-1m / 3m, "SEK").Amount);
    }

    [Fact]
    public void Currencies_must_agree_unless_one_side_is_unknown_or_zero()
    {
        // An unknown currency takes the other side's code.
        Assert.Equal("SEK", (new Money(1m, "SEK") + new Money(2m, CurrencyCode.Unknown)).CurrencyCode);
        Assert.Equal("EUR", (Money.Zero("SEK") + new Money(2m, "EUR")).CurrencyCode);
        Assert.Throws<ArgumentException>(() => new Money(1m, "SEK") + new Money(2m, "EUR"));
    }

    [Fact]
    public void Tax_rules_reject_bad_rates_and_missing_mandatory_taxes()
    {
        Assert.Throws<ArgumentException>(() => new TaxValue(12.345m));
        Assert.Throws<ArgumentException>(() => new TaxValue(100m));
        // With no taxes, a mandatory tax is a bad request and an optional one gives zero.
        var none = new TaxAmounts(Array.Empty<TaxValue>());
        Assert.Throws<BadRequestException>(() => none.GetTaxAmount(100m));
        Assert.Equal(0m, none.GetTaxAmount(100m, isTaxMandatory: false));
    }
}
