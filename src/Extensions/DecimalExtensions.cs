using System;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Provides extension methods for decimal values.
/// </summary>
public static class DecimalExtensions
{
    /// <summary>
    /// Determines whether the specified decimal value is positive.
    /// </summary>
    /// <param name="value">The decimal value to check.</param>
    /// <returns><c>true</c> if the value is positive; otherwise, <c>false</c>.</returns>
    public static bool IsPositive(this decimal value)
    {
        return value > decimal.Zero;
    }

    /// <summary>
    /// Determines whether the specified decimal value is negative.
    /// </summary>
    /// <param name="value">The decimal value to check.</param>
    /// <returns><c>true</c> if the decimal value is negative; otherwise, <c>false</c>.</returns>
    public static bool IsNegative(this decimal value)
    {
        return value < decimal.Zero;
    }

    /// <summary>
    /// Determines whether the specified decimal value is zero.
    /// </summary>
    /// <param name="value">The decimal value to check.</param>
    /// <returns><c>true</c> if the value is zero; otherwise, <c>false</c>.</returns>
    public static bool IsZero(this decimal value)
    {
        return value == decimal.Zero;
    }

    /// <summary>
    /// Rounds a decimal value equal to the Money equality margin.
    /// </summary>
    /// <param name="value">The decimal value to be rounded.</param>
    /// <returns>The rounded decimal value.</returns>
    public static decimal MoneyRound(this decimal value)
    {
        // Uses the default midpoint rounding of Math.Round, which is to even: 2.345 gives 2.34.
        return Math.Round(value, 2);
    }

    /// <summary>
    /// Rounds the cash around a decimal value using the specified decimal places and currency code rules. Use ToEven for midpoint rounding.
    /// </summary>
    /// <param name="value">The decimal value to be rounded.</param>
    /// <param name="currencyCode">The currency code representing the currency rules.</param>
    /// <returns>The rounded decimal value.</returns>
    public static decimal CashRound(this decimal value, CurrencyCode currencyCode)
    {
        // The number of decimals comes from the currency, so the same amount can round differently
        // per currency.
        return Math.Round(value, currencyCode.GetCashRoundingDecimals(), MidpointRounding.ToEven);
    }

    /// <summary>
    /// Rounds the absolute value of a decimal to the specified number of decimal places using the specified midpoint rounding action. Use ToEven for midpoint rounding.
    /// </summary>
    /// <param name="value">The decimal value to round.</param>
    /// <param name="decimals">The number of decimal places to round to.</param>
    /// <param name="midpointRounding">The midpoint rounding action to use. The default is ToEven.</param>
    /// <returns>The absolute value of the rounded decimal.</returns>
    public static decimal AbsRound(this decimal value, int decimals, MidpointRounding midpointRounding = MidpointRounding.ToEven)
    {
        // Rounding happens before taking the absolute value, so the midpoint rule sees the signed
        // value.
        return Math.Abs(Math.Round(value, decimals, midpointRounding));
    }

    /// <summary>
    /// Determines whether the specified decimal value is within the Money equality margin.
    /// </summary>
    /// <param name="value">The decimal value to check.</param>
    /// <param name="otherValue">The other decimal value to compare with.</param>
    /// <returns><c>true</c> if the decimal value is within the Money equality margin; otherwise, <c>false</c>.</returns>
    public static bool EqualsWithinMoneyMargin(this decimal value, decimal otherValue)
    {
        // The margin is inclusive: a difference exactly equal to Money.EqualityMargin still counts
        // as equal.
        return Math.Abs(value - otherValue) <= Money.EqualityMargin;
    }

    /// <summary>
    /// Flips the amount of a decimal value.
    /// </summary>
    /// <param name="value">The decimal value to be flipped.</param>
    /// <returns>The flipped decimal value.</returns>
    public static decimal FlipAmount(this decimal value)
    {
        return value * -1;
    }

    /// <summary>
    /// Determines whether the specified decimal value has more decimal places than the specified number.
    /// </summary>
    /// <param name="value">The decimal value to check.</param>
    /// <param name="numberOfDecimalPlaces">The number of decimal places to compare against.</param>
    /// <returns><c>true</c> if the decimal has more decimal places than the specified number; otherwise, <c>false</c>.</returns>
    public static bool HasMoreDecimalPlaces(this decimal value, int numberOfDecimalPlaces)
    {
        // Rounding only changes the value when digits exist past the given place; trailing zeros
        // such as 1.500 with 2 places do not count.
        return decimal.Round(value, numberOfDecimalPlaces) != value;
    }

    /// <summary>
    /// Determines whether the specified decimal value is within a certain range.
    /// </summary>
    /// <param name="value">The decimal value to check.</param>
    /// <param name="startValue">The start value of the range.</param>
    /// <param name="endValue">The end value of the range.</param>
    /// <returns><c>true</c> if the decimal value is within the range; otherwise, <c>false</c>.</returns>
    public static bool IsBetweenOrEqual(this decimal value, decimal startValue, decimal endValue)
    {
        // Both ends are inclusive; if startValue is greater than endValue nothing matches.
        return value >= startValue && value <= endValue;
    }

    /// <summary>
    /// Converts a decimal value to a string representation of money.
    /// </summary>
    /// <param name="amount">The decimal value to convert.</param>
    /// <returns>A string representation of the decimal value in money format.</returns>
    public static string ToStringAsMoney(this decimal amount)
    {
        // Formatting uses the current culture, so separators differ between cultures.
        return $"{amount:N2}"; // N2 for numeric representation with thousand separators and two decimals
    }

    /// <summary>
    /// Converts a decimal value to a string representation with currency.
    /// </summary>
    /// <param name="amount">The decimal value to convert.</param>
    /// <param name="currency">The currency code.</param>
    /// <returns>A string representation of the decimal value with currency.</returns>
    public static string ToStringAsMoneyWithCurrency(this decimal amount, CurrencyCode currency)
    {
        // A null currency falls back to Unknown so the string overload is always given a code.
        currency ??= CurrencyCode.Unknown;

        return amount.ToStringAsMoneyWithCurrency(currency.Code);
    }

    /// <summary>
    /// Converts a decimal value to a string representation with the specified currency code.
    /// </summary>
    /// <param name="amount">The decimal value to convert.</param>
    /// <param name="currencyCode">The currency code.</param>
    /// <returns>A string representation of the decimal value with the specified currency code.</returns>
    public static string ToStringAsMoneyWithCurrency(this decimal amount, string currencyCode)
    {
        // Without a usable code the amount is written alone, with no trailing space.
        if (currencyCode.IsNullEmptyOrWhiteSpace())
        {
            return amount.ToStringAsMoney();
        }

        return $"{amount:N2} {currencyCode}"; // N2 for numeric representation with thousand separators and two decimals
    }

    /// <summary>
    /// Converts a decimal value to a Money object.
    /// </summary>
    /// <param name="amount">The decimal value to convert.</param>
    /// <param name="currency">The currency code.</param>
    /// <returns>A Money object representing the decimal value and currency code.</returns>
    public static Money ToMoney(this decimal amount, CurrencyCode currency)
    {
        return new Money(amount, currency);
    }

    /// <summary>
    /// Converts an amount to hundredths after rounding to two places: 12.345 rounds to 12.34 and
    /// gives 1234.
    /// </summary>
    public static long ToLong(this decimal amount)
    {
        // Convert.ToInt64 throws on overflow for amounts outside the long range.
        return Convert.ToInt64(amount.MoneyRound() * 100);
    }
}
