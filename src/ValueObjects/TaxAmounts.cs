/*
 * Holds a set of tax values and splits a tax-inclusive amount into its tax part and its
 * tax-exclusive part, either as plain decimals or as Money. Each tax value works out its own share
 * from the full inclusive amount, and those shares are summed. The tax-exclusive part is the input
 * minus that sum, and the tax part is the input minus the tax-exclusive part. Null entries count
 * as zero tax. When tax is mandatory, a set with no non-null entry throws a BadRequestException
 * carrying the shared error code. The type also enumerates its values, and equality looks at the
 * count and then at each value in order.
 */
using System.Collections;
using Weltetor.Wildcat.Shared.Exceptions;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class TaxAmounts : ValueObject<TaxAmounts>, IReadOnlyCollection<TaxValue>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public TaxAmounts(IReadOnlyCollection<TaxValue> taxValues)
    {
        TaxValues = taxValues ?? throw new ArgumentNullException(nameof(taxValues));
    }

    private TaxAmounts()
    {
    }

    [ProtoMember(1)] public IReadOnlyCollection<TaxValue> TaxValues { get; private set; }

    [JsonIgnore] [System.Text.Json.Serialization.JsonIgnore] public int Count => TaxValues.Count;

    public decimal GetTaxAmount(decimal amountInclTax, bool isTaxMandatory = true)
    {
        // An empty set, or one holding only nulls, fails this check when isTaxMandatory is true.
        // With false, the same input gives zero tax and returns the full amount as tax-exclusive.
        if (isTaxMandatory && !TaxValues.Any(i => i != null))
            throw new BadRequestException(TaxAmountsErrorCodes.MissingMandatoryTaxValues,
                "At least one valid tax is needed!");

        return amountInclTax - GetAmountExclTax(amountInclTax, isTaxMandatory);
    }

    public decimal GetAmountExclTax(decimal amountInclTax, bool isTaxMandatory = true)
    {
        if (isTaxMandatory && TaxValues.All(i => i == null))
            throw new BadRequestException(TaxAmountsErrorCodes.MissingMandatoryTaxValues,
                "At least one valid tax is needed!");

        // Every rate is applied to the full inclusive amount, not to what is left after the other
        // rates. For example, 10 and 20 percent on 132 give taxes of 12 (132 - 120) and 22 (132 -
        // 110), so the result is 132 - 34 = 98.
        return amountInclTax -
               TaxValues.Sum(i => i?.GetTaxAmount(amountInclTax) ?? 0m);
    }

    public Money GetTaxAmountMoney(Money amountInclTax, bool isTaxMandatory = true)
    {
        if (amountInclTax == null)
            throw new ArgumentNullException(nameof(amountInclTax));

        if (isTaxMandatory && !TaxValues.Any(i => i != null))
            throw new BadRequestException(TaxAmountsErrorCodes.MissingMandatoryTaxValues,
                "At least one valid tax is needed!");

        return amountInclTax - GetAmountExclTaxMoney(amountInclTax, isTaxMandatory);
    }

    public Money GetAmountExclTaxMoney(Money amountInclTax, bool isTaxMandatory = true)
    {
        if (amountInclTax == null)
            throw new ArgumentNullException(nameof(amountInclTax));

        if (isTaxMandatory && TaxValues.All(i => i == null))
            throw new BadRequestException(TaxAmountsErrorCodes.MissingMandatoryTaxValues,
                "At least one valid tax is needed!");

        // Each TaxValue returns Money, but only its Amount is summed, and the result takes the
        // input's currency code.
        return new Money(amountInclTax.Amount -
                         TaxValues.Sum(i => i?.GetTaxAmount(amountInclTax).Amount ?? 0m),
            new CurrencyCode(amountInclTax.CurrencyCode));
    }

    /// <summary>
    /// Reads the taxes argument rather than this instance's values. For each entry it yields the
    /// rate, that entry's share of the full amount, and a copy of the amount. The sequence is lazy,
    /// so nothing is computed until it is enumerated.
    /// </summary>
    public IEnumerable<MoneyWithTaxRate> GetIndividualTaxes(Money amountInclTax,
        IEnumerable<TaxValue> taxes)
    {
        foreach (var taxValue in taxes)
            yield return new MoneyWithTaxRate(taxValue.Rate,
                taxValue.GetTaxAmount(amountInclTax), amountInclTax.CopyOf());
    }

    public override TaxAmounts CopyOf()
    {
        // The copy keeps the original order and size, and null entries stay null, so it compares
        // equal to the source.
        var taxValues = new TaxValue[TaxValues.Count];
        var i = 0;
        foreach (var taxValue in TaxValues) taxValues[i++] = taxValue?.CopyOf();

        return new TaxAmounts(taxValues);
    }

    public IEnumerator<TaxValue> GetEnumerator()
    {
        foreach (var taxValue in TaxValues) yield return taxValue;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        // The count leads the components, so it also feeds the hash code.
        yield return TaxValues.Count;
        foreach (var tax in TaxValues) yield return tax;
    }
}
