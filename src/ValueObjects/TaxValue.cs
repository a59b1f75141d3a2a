/*
 * A tax type paired with a percentage rate, used to pull tax out of tax-inclusive amounts. The
 * constructor limits the rate to 0 through 99 with at most two decimals, and the one-argument
 * constructor picks VAT. The tax-exclusive amount is the inclusive amount divided by one plus
 * rate/100, and the tax is the difference between the two. The Money overloads wrap the decimal
 * results in the input's currency.
 */
using System.Runtime.CompilerServices;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class TaxValue : ValueObject<TaxValue>
{
    public TaxValue(decimal rate) : this(TaxTypes.VAT, rate)
    {
    }

    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public TaxValue(TaxTypes type, decimal rate)
    {
        if (rate.HasMoreDecimalPlaces(2)) throw new ArgumentException("rate cannot contain more than two decimals.");
        if (!rate.IsBetweenOrEqual(0, 99)) throw new ArgumentException("rate must be between values 0-99");

        Type = type;
        Rate = rate;
    }

    private TaxValue()
    {
    }

    #region Properties

    [ProtoMember(1)] public TaxTypes Type { get; private set; }

    [ProtoMember(2)] public decimal Rate { get; private set; }

    #endregion

    public override TaxValue CopyOf()
    {
        return new TaxValue(Type, Rate);
    }

    public Money GetAmountExclTax(Money inclTaxAmount)
    {
        if (inclTaxAmount == null)
            throw new ArgumentNullException(nameof(inclTaxAmount));

        return new Money(GetAmountExclTax(inclTaxAmount.Amount), new CurrencyCode(inclTaxAmount.CurrencyCode));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public decimal GetAmountExclTax(decimal inclTaxAmount)
    {
        // For rate 25, 125 / 1.25 = 100, so the tax is 25. A rate of 0 returns the input
        // unchanged.
        return inclTaxAmount / (1 + Rate / 100);
    }

    public Money GetTaxAmount(Money inclTaxAmount)
    {
        return new Money(GetTaxAmount(inclTaxAmount.Amount), new CurrencyCode(inclTaxAmount.CurrencyCode));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public decimal GetTaxAmount(decimal inclTaxAmount)
    {
        return inclTaxAmount - GetAmountExclTax(inclTaxAmount);
    }

    public override string ToString()
    {
        return $"{Type} {Rate}%";
    }

    public override int GetHashCode()
    {
        // Hashes the same two fields that EqualsCore compares, so equal values give equal hashes.
        return (23 + Type.GetHashCode()) * 23 + Rate.GetHashCode();
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Type;
        yield return Rate;
    }

    /// <summary>
    /// Compares the two fields directly instead of walking the component sequence.
    /// </summary>
    protected override bool EqualsCore(TaxValue other)
    {
        return Type == other.Type && Rate == other.Rate;
    }
}
