/*
 * Defines one part of a voucher basis as an immutable data contract that can travel as protobuf or
 * as JSON. It holds an id, a summation, a part type, lists of payment methods, product groups,
 * fees, taxes, discounts and vouchers, and discount totals with a usage count. Values are set
 * once, by the public constructor or by a serializer, and are read-only to other code afterwards.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0;

[ProtoContract]
public class PartModel
{
    /// <summary>
    /// Both JSON libraries are pointed at this constructor because the setters are private; they
    /// match parameters to properties by name, so renaming a parameter away from its property name
    /// stops that value from being filled in.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PartModel(Guid id, VoucherBasisSummationModel sum, VoucherBasisPartTypes type,
        List<PaymentMethodModel> paymentMethods, List<ProductGroupModel> productGroups,
        List<FeeModel> fees, List<TaxModel> taxes, List<DiscountModel> discounts, List<VoucherModel> vouchers, Money totalDiscountAmountInclTax, Money totalDiscountAmountExclTax, int numberOfDiscountUsages)
    {
        Id = id;
        Sum = sum;
        Type = type;
        PaymentMethods = paymentMethods;
        ProductGroups = productGroups;
        Fees = fees;
        Taxes = taxes;
        Discounts = discounts;
        Vouchers = vouchers;
        TotalDiscountAmountInclTax = totalDiscountAmountInclTax;
        TotalDiscountAmountExclTax = totalDiscountAmountExclTax;
        NumberOfDiscountUsages = numberOfDiscountUsages;
    }

    /// <summary>
    /// Used by protobuf-net, which creates the object empty and then fills the private setters from
    /// the numbered members.
    /// </summary>
    private PartModel()
    {
    }

    /// <summary>
    /// The ProtoMember numbers are the field tags on the wire, so changing or reusing one breaks
    /// reading data written with the old number.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public VoucherBasisSummationModel Sum { get; private set; }

    [ProtoMember(3)]
    public VoucherBasisPartTypes Type { get; private set; }

    [ProtoMember(4)]
    public List<PaymentMethodModel> PaymentMethods { get; private set; }

    [ProtoMember(5)]
    public List<ProductGroupModel> ProductGroups { get; private set; }

    [ProtoMember(6)]
    public List<FeeModel> Fees { get; private set; }

    [ProtoMember(7)]
    public List<TaxModel> Taxes { get; private set; }

    [ProtoMember(8)]
    public List<DiscountModel> Discounts { get; private set; }

    [ProtoMember(9)]
    public List<VoucherModel> Vouchers { get; private set; }

    [ProtoMember(10)]
    public Money TotalDiscountAmountInclTax { get; private set; }

    [ProtoMember(11)]
    public Money TotalDiscountAmountExclTax { get; private set; }

    [ProtoMember(12)]
    public int NumberOfDiscountUsages { get; private set; }
}
