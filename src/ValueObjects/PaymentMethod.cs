/*
 * Models a payment method as an Id plus a PaymentMethodTypes value, with an optional DisplayName,
 * and offers a catalogue of predefined instances per provider or type. Every construction path
 * except the private parameterless one passes through ValidateId, so a blank Id is rejected.
 * GetPaymentMethod turns a card issuer string and card BIN into one of the shared card ids.
 * GetTipMethod maps a payment method to its tip counterpart and hands card-processor types to
 * GetTipMethodForCardPayments, which keys on those same id strings. Equality uses only Id and
 * Type, so SetDisplayName can relabel an instance without affecting comparisons.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class PaymentMethod : ValueObject<PaymentMethod>
{
    /// <summary>
    /// Shared id strings reused across provider and tip instances. GetPaymentMethod assigns them,
    /// while GetTipMethodForCardPayments matches their literal text, so changing a value here
    /// without updating that switch makes tip lookup throw for the affected brand.
    /// </summary>
    public static string UnknownId = "Unknown";
    public static string AmericanExpressId = "American Express";
    public static string MasterCardId = "MasterCard";
    public static string MaestroId = "Maestro";
    public static string VisaId = "Visa";
    public static string VippsId = "Vipps";
    public static string SwishId = "Swish";

    /// <summary>
    /// Rejects a blank id through ValidateId before anything is stored; DisplayName stays null on
    /// this path.
    /// </summary>
    public PaymentMethod(string id, PaymentMethodTypes type)
    {
        this.Id = this.ValidateId(id);
        this.Type = type;
    }

    /// <summary>
    /// Chains to the two-argument constructor, so the id check also runs during JSON
    /// deserialization; displayName is stored as given, blank or not.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PaymentMethod(string id, PaymentMethodTypes type, string displayName)
        : this(id, type) => this.DisplayName = displayName;

    /// <summary>
    /// Parameterless path for serializers such as protobuf-net, which then set the properties
    /// directly; ValidateId does not run here.
    /// </summary>
    private PaymentMethod()
    {
    }

    /// <summary>
    /// Each predefined property builds a new instance on every access, so calling SetDisplayName on
    /// one result never alters what later callers receive.
    /// </summary>
    public static PaymentMethod Unspecified => new("Unspecified", PaymentMethodTypes.None);

    public static PaymentMethod DiffCorrection => new("Diff correction", PaymentMethodTypes.None);

    /// <summary>
    /// Provider variants reuse the same id strings under different Types, so AdyenVisa and NetsVisa
    /// yield different equality components.
    /// </summary>
    public static PaymentMethod AdyenUnknown => new(UnknownId, PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenAmericanExpress => new(AmericanExpressId, PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenMasterCard => new(MasterCardId, PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenMaestro => new(MaestroId, PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenVisa => new(VisaId, PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenVipps => new(VippsId, PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenSwish => new(SwishId, PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenApplePay => new("Apple Pay", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenAndroidPay => new("Android Pay", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenGooglePay => new("Google Pay", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenKlarna => new("Klarna", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenPayPal => new("PayPal", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenSamsungPay => new("Samsung Pay", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenGiftcard => new("Giftcard", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenVias => new("Vias", PaymentMethodTypes.Adyen);

    public static PaymentMethod AdyenOther => new("Other", PaymentMethodTypes.Adyen);

    public static PaymentMethod NetsUnknown => new(UnknownId, PaymentMethodTypes.Nets);

    public static PaymentMethod NetsAmericanExpress => new(AmericanExpressId, PaymentMethodTypes.Nets);

    public static PaymentMethod NetsMasterCard => new(MasterCardId, PaymentMethodTypes.Nets);

    public static PaymentMethod NetsMaestro => new(MaestroId, PaymentMethodTypes.Nets);

    public static PaymentMethod NetsVisa => new(VisaId, PaymentMethodTypes.Nets);

    public static PaymentMethod SurfboardUnknown => new(UnknownId, PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardAmericanExpress => new(AmericanExpressId, PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardMasterCard => new(MasterCardId, PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardMaestro => new(MaestroId, PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardVisa => new(VisaId, PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardSwish => new(SwishId, PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardVipps => new(VippsId, PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardApplePay => new("Apple Pay", PaymentMethodTypes.Surfboard);

    public static PaymentMethod SurfboardKlarna => new("Klarna", PaymentMethodTypes.Surfboard);

    public static PaymentMethod SwedbankPayUnknown => new(UnknownId, PaymentMethodTypes.SwedbankPay);

    public static PaymentMethod SwedbankPayAmericanExpress => new(AmericanExpressId, PaymentMethodTypes.SwedbankPay);

    public static PaymentMethod SwedbankPayMasterCard => new(MasterCardId, PaymentMethodTypes.SwedbankPay);

    public static PaymentMethod SwedbankPayMaestro => new(MaestroId, PaymentMethodTypes.SwedbankPay);

    public static PaymentMethod SwedbankPayVisa => new(VisaId, PaymentMethodTypes.SwedbankPay);

    public static PaymentMethod Cash => new("Cash", PaymentMethodTypes.Cash);

    public static PaymentMethod Cashback => new("Cashback", PaymentMethodTypes.Cashback);

    public static PaymentMethod Rounding => new("Rounding", PaymentMethodTypes.Rounding);

    public static PaymentMethod GiftCards => new("Gift Cards", PaymentMethodTypes.GiftCards);

    public static PaymentMethod Wallets => new("Wallet", PaymentMethodTypes.Wallet);

    public static PaymentMethod StammyWallets => new("StammyWallet", PaymentMethodTypes.StammyWallet);

    public static PaymentMethod Retain24GiftCards => new("Retain24 Gift Cards", PaymentMethodTypes.Retain24GiftCard);

    public static PaymentMethod MpsGiftCards => new("MPS Gift Cards", PaymentMethodTypes.MpsGiftCard);

    public static PaymentMethod ComoUnknown => new("Unknown", PaymentMethodTypes.Como);

    public static PaymentMethod ComoMeanOfPayment => new("Como MeanOfPayment", PaymentMethodTypes.Como);

    public static PaymentMethod ComoMeanOfPaymentOrDiscount => new("Como MeanOfPaymentOrDiscount", PaymentMethodTypes.Como);

    public static PaymentMethod ComoDiscount => new("Como Discount", PaymentMethodTypes.Como);

    public static PaymentMethod Maitres => new("Maitres", PaymentMethodTypes.Maitres);

    public static PaymentMethod Invoice => new("Invoice", PaymentMethodTypes.Invoice);

    [Obsolete("Mews is no longer used")]
    public static PaymentMethod Mews
    {
        get => new("Mews", PaymentMethodTypes.Mews);
    }

    public static PaymentMethod PrePayment => new("PrePayment", PaymentMethodTypes.PrePayment);

    public static PaymentMethod External => new("External", PaymentMethodTypes.External);

    public static PaymentMethod Deliverect => new("Deliverect", PaymentMethodTypes.Deliverect);

    public static PaymentMethod Tip => new("Tip", PaymentMethodTypes.Tip);

    /// <summary>
    /// The tip catalogue mirrors the card ids under PaymentMethodTypes.Tip;
    /// GetTipMethodForCardPayments selects among these by Id.
    /// </summary>
    public static PaymentMethod TipUnknown => new(UnknownId, PaymentMethodTypes.Tip);

    public static PaymentMethod TipOther => new("Other", PaymentMethodTypes.Tip);

    public static PaymentMethod TipAmericanExpress => new(AmericanExpressId, PaymentMethodTypes.Tip);

    public static PaymentMethod TipMasterCard => new(MasterCardId, PaymentMethodTypes.Tip);

    public static PaymentMethod TipMaestro => new(MaestroId, PaymentMethodTypes.Tip);

    public static PaymentMethod TipVisa => new(VisaId, PaymentMethodTypes.Tip);

    public static PaymentMethod TipVipps => new(VippsId, PaymentMethodTypes.Tip);

    public static PaymentMethod TipSwish => new(SwishId, PaymentMethodTypes.Tip);

    public static PaymentMethod TipApplePay => new("Apple Pay", PaymentMethodTypes.Tip);

    public static PaymentMethod TipAndroidPay => new("Android Pay", PaymentMethodTypes.Tip);

    public static PaymentMethod TipGooglePay => new("Google Pay", PaymentMethodTypes.Tip);

    public static PaymentMethod TipKlarna => new("Klarna", PaymentMethodTypes.Tip);

    public static PaymentMethod TipPayPal => new("PayPal", PaymentMethodTypes.Tip);

    public static PaymentMethod TipSamsungPay => new("Samsung Pay", PaymentMethodTypes.Tip);

    public static PaymentMethod TipCash => new("Cash", PaymentMethodTypes.Tip);

    public static PaymentMethod TipInvoice => new("Invoice", PaymentMethodTypes.Tip);

    public static PaymentMethod TipMews => new("Mews", PaymentMethodTypes.Tip);

    public static PaymentMethod Manual => new("Manual", PaymentMethodTypes.Manual);

    public static PaymentMethod Simulated => new("Simulated", PaymentMethodTypes.Simulated);

    public static PaymentMethod CurrencyDifference => new("Currency Difference", PaymentMethodTypes.CurrencyDifference);

    [ProtoMember(1)]
    public string Id { get; private set; }

    [ProtoMember(2)]
    public PaymentMethodTypes Type { get; private set; }

    /// <summary>
    /// Optional label kept out of GetEqualityComponents; GetDisplayName falls back to Id when it is
    /// blank.
    /// </summary>
    [ProtoMember(3)]
    public string DisplayName { get; private set; }

    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public bool HasDisplayName => !this.DisplayName.IsNullEmptyOrWhiteSpace();

    /// <summary>
    /// Wraps any caller-supplied id; a blank id throws through ValidateId.
    /// </summary>
    public static PaymentMethod Custom(string id) => new(id, PaymentMethodTypes.Custom);

    /// <summary>
    /// Keeps the given id but switches Type to Tip; GetTipMethod uses this for Custom methods.
    /// </summary>
    public static PaymentMethod CustomTip(string id)
    {
        return new PaymentMethod(id, PaymentMethodTypes.Tip);
    }

    /// <summary>
    /// Yields every enum value except None and GiftCards; the sequence is lazy, so the filter runs
    /// again each time it is enumerated.
    /// </summary>
    public static IEnumerable<PaymentMethodTypes> GetValidPaymentMethodTypes()
    {
        return Enum.GetValues(typeof(PaymentMethodTypes))
            .Cast<PaymentMethodTypes>()
            .Where(i => i != PaymentMethodTypes.None && i != PaymentMethodTypes.GiftCards);
    }

    /// <summary>
    /// Only the GiftCard, Retain24GiftCard and Wallet product groups map to a payment type; any
    /// other value throws ArgumentOutOfRangeException.
    /// </summary>
    public static PaymentMethodTypes GetPaymentMethodType(ProductGroupTypes productGroupType)
    {
        return productGroupType switch
        {
            ProductGroupTypes.GiftCard => PaymentMethodTypes.GiftCards,
            ProductGroupTypes.Retain24GiftCard => PaymentMethodTypes.Retain24GiftCard,
            ProductGroupTypes.Wallet => PaymentMethodTypes.Wallet,
            _ => throw new ArgumentOutOfRangeException(nameof(ProductGroupTypes), $"Not expected product group value: {productGroupType}")
        };
    }

    /// <summary>
    /// Resolves a card brand in three stages: substring tests on the lower-cased issuer, then exact
    /// issuer names that can override them, then the first two BIN digits if the id is still
    /// Unknown. The result always carries the given type, and an unmatched card returns UnknownId
    /// with a warning rather than an exception.
    /// </summary>
    public static PaymentMethod GetPaymentMethod(ILogger logger, string cardIssuer, string cardBin, PaymentMethodTypes type)
    {
        string id = PaymentMethod.UnknownId;
        // A null issuer becomes empty, so every issuer test fails and matching falls to the BIN.
        var issuer = (cardIssuer ?? string.Empty).ToLower();

        // Card issuer-based matching
        if (issuer.Contains("mastercard") || issuer.StartsWith("mc")) id = PaymentMethod.MasterCardId;
        else if (issuer.Contains("visa")) id = PaymentMethod.VisaId;
        else if (issuer.Contains("maestro")) id = PaymentMethod.MaestroId;
        else if (issuer.Contains("amex")) id = PaymentMethod.AmericanExpressId;

        // Exact names catch issuers the substring tests miss: "bankkort mc" neither contains
        // "mastercard" nor starts with "mc", and "american express" does not contain "amex", so
        // both would otherwise stay Unknown.
        switch (issuer)
        {
            case "bankkort mc":
                id = PaymentMethod.MasterCardId;
                break;
            case "american express":
                id = PaymentMethod.AmericanExpressId;
                break;
            case "electron":
            case "v pay":
                id = PaymentMethod.VisaId;
                break;
            case "vipps":
                id = PaymentMethod.VippsId;
                break;
            case "swish":
                id = PaymentMethod.SwishId;
                break;
        }

        // If still unknown, try to determine by card bin
        if (id == PaymentMethod.UnknownId && !cardBin.IsNullEmptyOrWhiteSpace() && cardBin.Length >= 2)
        {
            // Example: BIN "457123" gives "45", which maps to Visa; "60" matches no case and the
            // id stays Unknown.
            var twoDigitCardBin = cardBin[..2];
            switch (twoDigitCardBin)
            {
                case "34":
                case "37":
                    id = PaymentMethod.AmericanExpressId;
                    break;
                case "44":
                case "47":
                case "40":
                case "41":
                case "42":
                case "43":
                case "45":
                case "46":
                case "48":
                case "49":
                    id = PaymentMethod.VisaId;
                    break;
                case "54":
                case "51":
                case "52":
                case "53":
                case "55":
                    id = PaymentMethod.MasterCardId;
                    break;
                case "56":
                case "57":
                case "58":
                case "50":
                case "67":
                    id = PaymentMethod.MaestroId;
                    break;
            }
        }

        var paymentMethod = new PaymentMethod(id, type);
        // Unmatched cards log at Warning and matches at Verbose, both with the issuer in its
        // lower-cased form.
        if (paymentMethod.Id == PaymentMethod.UnknownId)
        {
            logger.Warning(
                "Payment method {PaymentMethod} could not be matched for card issuer {CardIssuer} and card bin {CardBin}",
                paymentMethod,
                issuer,
                cardBin);
        }
        else
        {
            logger.Verbose(
                "Payment method match found {PaymentMethod} for card issuer {CardIssuer} and card bin {CardBin}",
                paymentMethod,
                issuer,
                cardBin);
        }

        return paymentMethod;
    }

    /// <summary>
    /// Maps a payment to the instance used for its tip. Card-processor types keep their brand
    /// through GetTipMethodForCardPayments; Cash, Invoice and Mews have dedicated tips; Custom
    /// keeps its id under the Tip type. Anything else, including a method that is already a tip,
    /// becomes the generic Tip, and DisplayName is not carried over.
    /// </summary>
    public static PaymentMethod GetTipMethod(PaymentMethod method)
    {
        if (method == null) throw new ArgumentNullException(nameof(method));

        switch (method.Type)
        {
            case PaymentMethodTypes.Adyen:
            case PaymentMethodTypes.Nets:
            case PaymentMethodTypes.Surfboard:
            case PaymentMethodTypes.SwedbankPay:
                return PaymentMethod.GetTipMethodForCardPayments(method);

            case PaymentMethodTypes.Cash:
                return PaymentMethod.TipCash;

            case PaymentMethodTypes.Invoice:
                return PaymentMethod.TipInvoice;

            case PaymentMethodTypes.Mews:
                return PaymentMethod.TipMews;

            case PaymentMethodTypes.Custom:
                return PaymentMethod.CustomTip(method.Id);

            default:
                return PaymentMethod.Tip;
        }
    }

    /// <summary>
    /// Mutates this instance and returns it for chaining; because DisplayName is outside the
    /// equality components, renaming never changes comparisons.
    /// </summary>
    public PaymentMethod SetDisplayName(string displayName)
    {
        this.DisplayName = displayName;
        return this;
    }

    /// <summary>
    /// Example: Id "Visa" with DisplayName " " returns "Visa"; with DisplayName "Visa Debit" it
    /// returns "Visa Debit".
    /// </summary>
    public string GetDisplayName()
    {
        if (!this.DisplayName.IsNullEmptyOrWhiteSpace())
        {
            return this.DisplayName;
        }

        return this.Id;
    }

    /// <summary>
    /// Goes through the three-argument constructor, so DisplayName is copied and the id is
    /// validated again.
    /// </summary>
    public override PaymentMethod CopyOf()
    {
        return new PaymentMethod(this.Id, this.Type, this.DisplayName);
    }

    /// <summary>
    /// Example output: "MasterCard Nets".
    /// </summary>
    public override string ToString() => $"{Id} {Type}";

    /// <summary>
    /// Only Id and Type are yielded; two instances that differ solely in DisplayName produce the
    /// same components.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return this.Id;
        yield return this.Type;
    }

    /// <summary>
    /// Returns the id unchanged, with no trimming or case normalisation, so "visa" and "Visa"
    /// remain distinct ids.
    /// </summary>
    private string ValidateId(string id)
    {
        if (id.IsNullEmptyOrWhiteSpace())
        {
            throw new ArgumentException($"Id ({id}) is not valid!");
        }

        return id;
    }

    /// <summary>
    /// Matches literal id strings regardless of Type. Any id not listed, for example
    /// AdyenGiftcard's "Giftcard", throws NotSupportedException, which GetTipMethod passes on to
    /// its caller.
    /// </summary>
    private static PaymentMethod GetTipMethodForCardPayments(PaymentMethod method)
    {
        return method.Id switch
        {
            "Unknown" => PaymentMethod.TipUnknown,
            "Other" => PaymentMethod.TipOther,
            "American Express" => PaymentMethod.TipAmericanExpress,
            "MasterCard" => PaymentMethod.TipMasterCard,
            "Maestro" => PaymentMethod.TipMaestro,
            "Visa" => PaymentMethod.TipVisa,
            "Vipps" => PaymentMethod.TipVipps,
            "Swish" => PaymentMethod.TipSwish,
            "Apple Pay" => PaymentMethod.TipApplePay,
            "Android Pay" => PaymentMethod.TipAndroidPay,
            "Google Pay" => PaymentMethod.TipGooglePay,
            "Klarna" => PaymentMethod.TipKlarna,
            "PayPal" => PaymentMethod.TipPayPal,
            "Samsung Pay" => PaymentMethod.TipSamsungPay,
            _ => throw new NotSupportedException($"Payment method id {method.Id} is not supported."),
        };
    }
}
