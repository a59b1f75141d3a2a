/*
 * Holds the six money totals behind a voucher: the payment method amount, the product group and
 * order fee amounts with and without tax, and the tax amount. The constructor requires all six and
 * rejects mixed currencies, ignoring the Unknown code. Instances are added or subtracted field by
 * field, and each result passes through the constructor again. ValidateSummation checks the two
 * balances that must hold within Money.EqualityMargin, and Equals compares every field within that
 * same margin.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class VoucherBasisSummation : ValueObject<VoucherBasisSummation>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisSummation(Money paymentMethodAmount, Money productGroupAmountInclTax, Money productGroupAmountExclTax,
        Money orderFeeAmountInclTax, Money orderFeeAmountExclTax, Money taxAmount)
    {
        PaymentMethodAmount = paymentMethodAmount ?? throw new ArgumentNullException(nameof(paymentMethodAmount));
        ProductGroupAmountInclTax =
            productGroupAmountInclTax ?? throw new ArgumentNullException(nameof(productGroupAmountInclTax));
        ProductGroupAmountExclTax =
            productGroupAmountExclTax ?? throw new ArgumentNullException(nameof(productGroupAmountExclTax));
        OrderFeeAmountInclTax = orderFeeAmountInclTax ?? throw new ArgumentNullException(nameof(orderFeeAmountInclTax));
        OrderFeeAmountExclTax = orderFeeAmountExclTax ?? throw new ArgumentNullException(nameof(orderFeeAmountExclTax));
        TaxAmount = taxAmount ?? throw new ArgumentNullException(nameof(taxAmount));

        // The codes are listed in argument order so that the exception message shows all six.
        var currencies = new List<string>
        {
            paymentMethodAmount.CurrencyCode, productGroupAmountInclTax.CurrencyCode,
            productGroupAmountExclTax.CurrencyCode, orderFeeAmountInclTax.CurrencyCode,
            orderFeeAmountExclTax.CurrencyCode, taxAmount.CurrencyCode
        };
        // Unknown codes are dropped before counting distinct codes, so amounts tagged Unknown can
        // mix with one real currency. Two different real codes make the count 2 and throw.
        if (currencies.Where(currencyCode => currencyCode != CurrencyCode.Unknown.Code).Distinct().Count() > 1)
        {
            throw new ArgumentException("Cannot mix currencies within the same voucher, " + string.Join(", ", currencies));
        }
    }

    private VoucherBasisSummation()
    {
    }

    [ProtoMember(1)] public Money PaymentMethodAmount { get; private set; }

    [ProtoMember(2)] 
    public Money ProductGroupAmountInclTax { get; private set; }

    [ProtoMember(3)] 
    public Money ProductGroupAmountExclTax { get; private set; }

    [ProtoMember(4)] public Money OrderFeeAmountInclTax { get; private set; }

    [ProtoMember(5)] public Money OrderFeeAmountExclTax { get; private set; }

    [ProtoMember(6)] public Money TaxAmount { get; private set; }

    public static VoucherBasisSummation operator +(VoucherBasisSummation a, VoucherBasisSummation b)
    {
        if (b == null && a == null) throw new ArgumentNullException("Both values a and b cannot be null");

        // When one side is null, the result is a copy of the other side, never the operand itself.
        if (a == null) return b.CopyOf();

        if (b == null) return a.CopyOf();

        // Each pair of fields is combined by Money's own operator, and the constructor then checks
        // the currencies again.
        return new VoucherBasisSummation(
            a.PaymentMethodAmount + b.PaymentMethodAmount,
            a.ProductGroupAmountInclTax + b.ProductGroupAmountInclTax,
            a.ProductGroupAmountExclTax + b.ProductGroupAmountExclTax,
            a.OrderFeeAmountInclTax + b.OrderFeeAmountInclTax,
            a.OrderFeeAmountExclTax + b.OrderFeeAmountExclTax,
            a.TaxAmount + b.TaxAmount);
    }

    public static VoucherBasisSummation operator -(VoucherBasisSummation a, VoucherBasisSummation b)
    {
        if (b == null && a == null) throw new ArgumentNullException("Both values a and b cannot be null");

        // With no left side, the result is b with each amount passed through FlipAmount, which
        // mirrors subtracting b from nothing.
        if (a == null)
            return new VoucherBasisSummation(b.PaymentMethodAmount.FlipAmount(),
                b.ProductGroupAmountInclTax.FlipAmount(), b.ProductGroupAmountExclTax.FlipAmount(),
                b.OrderFeeAmountInclTax.FlipAmount(), b.OrderFeeAmountExclTax.FlipAmount(),
                b.TaxAmount.FlipAmount());

        if (b == null) return a.CopyOf();

        return new VoucherBasisSummation(
            a.PaymentMethodAmount - b.PaymentMethodAmount,
            a.ProductGroupAmountInclTax - b.ProductGroupAmountInclTax,
            a.ProductGroupAmountExclTax - b.ProductGroupAmountExclTax,
            a.OrderFeeAmountInclTax - b.OrderFeeAmountInclTax,
            a.OrderFeeAmountExclTax - b.OrderFeeAmountExclTax,
            a.TaxAmount - b.TaxAmount);
    }

    /// <summary>
    /// Gives a starting value with all six amounts at zero in one currency, for use with +.
    /// </summary>
    public static VoucherBasisSummation Zero(CurrencyCode currency) =>
        new(Money.Zero(currency), Money.Zero(currency), Money.Zero(currency), Money.Zero(currency),
            Money.Zero(currency), Money.Zero(currency));

    public void ValidateSummation()
    {
        // Checks that the payment equals the product group amount plus the order fee, both
        // including tax. For example, 100 paid against 90 + 10 passes.
        if (!PaymentMethodAmount.Equals(ProductGroupAmountInclTax + OrderFeeAmountInclTax, Money.EqualityMargin))
        {
            throw new ArgumentException($"The summation must balance! {PaymentMethodAmount} does not equal {ProductGroupAmountInclTax + OrderFeeAmountInclTax}.{Environment.NewLine}The values cannot differ more than the allowed margin of {Money.EqualityMargin}");
        }

        // Checks that the payment equals both tax-exclusive amounts plus the tax. For example, 100
        // against 80 + 8 + 12 passes, and a total off by more than the margin throws.
        if (!PaymentMethodAmount.Equals(ProductGroupAmountExclTax + OrderFeeAmountExclTax + TaxAmount, Money.EqualityMargin))
        {
            throw new ArgumentException($"The summation must balance! {PaymentMethodAmount} does not equal {ProductGroupAmountExclTax + OrderFeeAmountExclTax + TaxAmount}.{Environment.NewLine}The values cannot differ more than the allowed margin of {Money.EqualityMargin}");
        }
    }

    public override VoucherBasisSummation CopyOf()
    {
        return new VoucherBasisSummation(
            PaymentMethodAmount.CopyOf(),
            ProductGroupAmountInclTax.CopyOf(),
            ProductGroupAmountExclTax.CopyOf(),
            OrderFeeAmountInclTax.CopyOf(),
            OrderFeeAmountExclTax.CopyOf(),
            TaxAmount.CopyOf());
    }

    public override string ToString()
    {
        return $"Summation Payment: {PaymentMethodAmount}";
    }

    public override bool Equals(object obj)
    {
        // Two summations whose fields each differ by no more than Money.EqualityMargin count as
        // equal.
        return obj is not VoucherBasisSummation right
            ? false
            : PaymentMethodAmount.Equals(right.PaymentMethodAmount, Money.EqualityMargin) &&
              ProductGroupAmountInclTax.Equals(right.ProductGroupAmountInclTax, Money.EqualityMargin) &&
              ProductGroupAmountExclTax.Equals(right.ProductGroupAmountExclTax, Money.EqualityMargin) &&
              OrderFeeAmountInclTax.Equals(right.OrderFeeAmountInclTax, Money.EqualityMargin) &&
              OrderFeeAmountExclTax.Equals(right.OrderFeeAmountExclTax, Money.EqualityMargin) &&
              TaxAmount.Equals(right.TaxAmount, Money.EqualityMargin);
    }

    /// <summary>
    /// Hashes the exact component values through the base class rather than the margin comparison
    /// that Equals uses.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return PaymentMethodAmount;
        yield return ProductGroupAmountInclTax;
        yield return ProductGroupAmountExclTax;
        yield return OrderFeeAmountInclTax;
        yield return OrderFeeAmountExclTax;
        yield return TaxAmount;
    }
}
