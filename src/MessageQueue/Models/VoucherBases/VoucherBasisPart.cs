/*
 * Carries one part of a voucher basis over the message queue. The protobuf-net root is tied to its
 * basis by VoucherBasisId and to an outlet. It holds an optional summation, a part type, and six
 * optional lists of line records for payment methods, product groups, fees, taxes, discounts and
 * vouchers. Each line record has its own id and timestamps, and all but the voucher record also
 * hold optional ClientId and TenantUserId values. Only the root carries protobuf attributes and
 * GetDtoVersion. Constructors copy arguments into public properties without validation, and empty
 * constructors serve serializers.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.VoucherBases
{
    /// <summary>
    /// Tag numbers 1 to 13 are the wire identity of the properties below. Keep each number with its
    /// property, and give any new property an unused number.
    /// </summary>
    [ProtoContract]
    public class VoucherBasisPart : IMessageQueueDto
    {
        /// <summary>
        /// Parameter names differ from the properties: voucherBasisTaxs feeds Taxes,
        /// voucherBasisPaymentMethods feeds PaymentMethods, and so on. Each list reference is
        /// stored as passed, including null.
        /// </summary>
        public VoucherBasisPart(Guid id, DateTime created, DateTime modified, Guid outletId, Guid voucherBasisId, VoucherBasisSummation? sum, VoucherBasisPartTypes type, List<VoucherBasisPartPaymentMethod>? voucherBasisPaymentMethods, List<VoucherBasisPartProductGroup>? voucherBasisProductGroups, List<VoucherBasisPartFee>? voucherBasisFees, List<VoucherBasisPartTax>? voucherBasisTaxs, List<VoucherBasisPartDiscount>? voucherBasisDiscounts, List<VoucherBasisPartVoucher>? voucherBasisVouchers)
        {
            Id = id;
            Created = created;
            Modified = modified;
            OutletId = outletId;
            VoucherBasisId = voucherBasisId;
            Sum = sum;
            Type = type;
            PaymentMethods = voucherBasisPaymentMethods;
            ProductGroups = voucherBasisProductGroups;
            Fees = voucherBasisFees;
            Taxes = voucherBasisTaxs;
            Discounts = voucherBasisDiscounts;
            Vouchers = voucherBasisVouchers;
        }

        public VoucherBasisPart() { }

        [ProtoMember(1)]
        public Guid Id { get; set; }
        [ProtoMember(2)]
        public DateTime Created { get; set; }
        [ProtoMember(3)]
        public DateTime Modified { get; set; }
        [ProtoMember(4)]
        public Guid OutletId { get; set; }
        [ProtoMember(5)]
        public Guid VoucherBasisId { get; set; }
        [ProtoMember(6)]
        public VoucherBasisSummation? Sum { get; set; }
        /// <summary>
        /// Plain enum, so an instance from the empty constructor has Type equal to 0 until it is
        /// set.
        /// </summary>
        [ProtoMember(7)]
        public VoucherBasisPartTypes Type { get; set; }
        [ProtoMember(8)]
        public List<VoucherBasisPartPaymentMethod>? PaymentMethods { get; set; }
        [ProtoMember(9)]
        public List<VoucherBasisPartProductGroup>? ProductGroups { get; set; }
        [ProtoMember(10)]
        public List<VoucherBasisPartFee>? Fees { get; set; }
        [ProtoMember(11)]
        public List<VoucherBasisPartTax>? Taxes { get; set; }
        [ProtoMember(12)]
        public List<VoucherBasisPartDiscount>? Discounts { get; set; }
        [ProtoMember(13)]
        public List<VoucherBasisPartVoucher>? Vouchers { get; set; }

        /// <summary>
        /// Fixed 1.2 for this contract, independent of the version VoucherBasis reports.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 2);
        }
    }

    /// <summary>
    /// Discount line. DiscountId is nullable, so a discount can be carried by Name and
    /// DiscountValue with no linked id; both tax-inclusive and tax-exclusive amounts are kept.
    /// </summary>
    public class VoucherBasisPartDiscount
    {
        public VoucherBasisPartDiscount(Guid id, DateTime created, DateTime modified, Guid? discountId, string name, DiscountValue discountValue, int timesUsed, Money amountInclTax, Money amountExclTax, Guid? clientId, Guid? tenantUserId)
        {
            Id = id;
            Created = created;
            Modified = modified;
            DiscountId = discountId;
            Name = name;
            DiscountValue = discountValue;
            TimesUsed = timesUsed;
            AmountInclTax = amountInclTax;
            AmountExclTax = amountExclTax;
            ClientId = clientId;
            TenantUserId = tenantUserId;
        }

        public VoucherBasisPartDiscount() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid? DiscountId { get; set; }
        public string Name { get; set; }
        public DiscountValue DiscountValue { get; set; }
        public int TimesUsed { get; set; }
        public Money AmountInclTax { get; set; }
        public Money AmountExclTax { get; set; }
        public Guid? ClientId { get; set; }
        public Guid? TenantUserId { get; set; }
    }

    /// <summary>
    /// Fee line. Count is a decimal rather than an int, so a fractional quantity such as 1.5 can
    /// travel alongside the inclusive and exclusive amounts.
    /// </summary>
    public class VoucherBasisPartFee
    {
        public VoucherBasisPartFee(Guid id, DateTime created, DateTime modified, Guid feeId, string name, Money amountInclTax, Money amountExclTax, decimal count, Guid? clientId, Guid? tenantUserId)
        {
            Id = id;
            Created = created;
            Modified = modified;
            FeeId = feeId;
            Name = name;
            AmountInclTax = amountInclTax;
            AmountExclTax = amountExclTax;
            Count = count;
            ClientId = clientId;
            TenantUserId = tenantUserId;
        }

        public VoucherBasisPartFee() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid FeeId { get; set; }
        public string Name { get; set; }
        public Money AmountInclTax { get; set; }
        public Money AmountExclTax { get; set; }
        public decimal Count { get; set; }
        public Guid? ClientId { get; set; }
        public Guid? TenantUserId { get; set; }
    }

    /// <summary>
    /// Payment line. It keeps Amount and TipAmount as separate Money values for one PaymentMethod,
    /// so a tip is not folded into the paid amount here.
    /// </summary>
    public class VoucherBasisPartPaymentMethod
    {
        public VoucherBasisPartPaymentMethod(Guid id, DateTime created, DateTime modified, PaymentMethod method, Money amount, Money tipAmount, Guid? clientId, Guid? tenantUserId)
        {
            Id = id;
            Created = created;
            Modified = modified;
            Method = method;
            Amount = amount;
            TipAmount = tipAmount;
            ClientId = clientId;
            TenantUserId = tenantUserId;
        }

        public VoucherBasisPartPaymentMethod() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public PaymentMethod Method { get; set; }
        public Money Amount { get; set; }
        public Money TipAmount { get; set; }
        public Guid? ClientId { get; set; }
        public Guid? TenantUserId { get; set; }
    }

    /// <summary>
    /// Product group line. It carries ProductGroupName next to ProductGroupId, so the name travels
    /// with the message.
    /// </summary>
    public class VoucherBasisPartProductGroup
    {
        public VoucherBasisPartProductGroup(Guid id, DateTime created, DateTime modified, Guid productGroupId, string productGroupName, Money amountInclTax, Money amountExclTax, decimal count, Guid? clientId, Guid? tenantUserId)
        {
            Id = id;
            Created = created;
            Modified = modified;
            ProductGroupId = productGroupId;
            ProductGroupName = productGroupName;
            AmountInclTax = amountInclTax;
            AmountExclTax = amountExclTax;
            Count = count;
            ClientId = clientId;
            TenantUserId = tenantUserId;
        }

        public VoucherBasisPartProductGroup() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid ProductGroupId { get; set; }
        public string ProductGroupName { get; set; }
        public Money AmountInclTax { get; set; }
        public Money AmountExclTax { get; set; }
        public decimal Count { get; set; }
        public Guid? ClientId { get; set; }
        public Guid? TenantUserId { get; set; }
    }

    /// <summary>
    /// Tax line. It keeps the sale amount with and without tax, plus TaxAmount, all stored as
    /// given. Nothing here checks that inclusive minus exclusive equals TaxAmount, for example 119
    /// minus 100 against 19.
    /// </summary>
    public class VoucherBasisPartTax
    {
        public VoucherBasisPartTax(Guid id, DateTime created, DateTime modified, Guid taxId, TaxValue taxValue, Money taxSaleAmountInclTax, Money taxSaleAmountExclTax, Money taxAmount, Guid? clientId, Guid? tenantUserId)
        {
            Id = id;
            Created = created;
            Modified = modified;
            TaxId = taxId;
            TaxValue = taxValue;
            TaxSaleAmountInclTax = taxSaleAmountInclTax;
            TaxSaleAmountExclTax = taxSaleAmountExclTax;
            TaxAmount = taxAmount;
            ClientId = clientId;
            TenantUserId = tenantUserId;
        }

        public VoucherBasisPartTax() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid TaxId { get; set; }
        public TaxValue TaxValue { get; set; }
        public Money TaxSaleAmountInclTax { get; set; }
        public Money TaxSaleAmountExclTax { get; set; }
        public Money TaxAmount { get; set; }
        public Guid? ClientId { get; set; }
        public Guid? TenantUserId { get; set; }
    }

    /// <summary>
    /// Voucher line. It holds only a VoucherId reference plus its own id and timestamps, with no
    /// client or user fields.
    /// </summary>
    public class VoucherBasisPartVoucher
    {
        public VoucherBasisPartVoucher(Guid id, DateTime created, DateTime modified, Guid voucherId)
        {
            Id = id;
            Created = created;
            Modified = modified;
            VoucherId = voucherId;
        }

        public VoucherBasisPartVoucher() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid VoucherId { get; set; }
    }
}
