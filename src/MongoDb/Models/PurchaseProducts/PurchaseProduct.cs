/*
 * Holds one purchasable product with its prices, taxes, add-on groups, ingredients, sub-products
 * and per-outlet settings, and works out what a sale of it costs. The constructor is used by both
 * JSON serializers and fills get-only properties; only ArchiveMetadata can be set later.
 * GetVariantPriceAndMaterialCost picks the unit price through a fixed precedence chain, and for
 * multi-products it sums sub-product prices through GetSubProductPriceAndMaterialCost.
 * BuildModificationSpecs turns requested ingredient changes and add-on sale items into priced
 * specs, using GetSettingsByOutlet for limits and CalculateConsolidatedFreeAmounts for free
 * quantities per add-on group. GetValueForProductByPrecedence resolves a discount value from a
 * discount list for one outlet.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Models.Sales.Modifications;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.ValueObjects.Sales;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts
{
  /// <summary>
  /// Maps the class to the PurchaseProduct MongoDB collection at model version 1.5.
  /// </summary>
  [DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "PurchaseProduct", Version = "1.5")]
  public class PurchaseProduct : ICacheableDto, IArchiveModel
  {
    /// <summary>
    /// Both System.Text.Json and Newtonsoft.Json deserialize through this constructor, so each
    /// parameter name must keep matching its property for round-tripping.
    /// </summary>
    [System.Text.Json.Serialization.JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public PurchaseProduct(
      Guid id,
      OrderedProduct product,
      PricePerUnitMoney price,
      PricePerUnitMoney materialCost,
      bool isOpenPrice,
      bool combineProducts,
      Guid? courseId,
      IReadOnlyList<PurchaseProductTax> taxes,
      IReadOnlyList<PurchaseProductOutletShare> outletShares,
      IReadOnlyList<PurchaseProductPrice> prices,
      IReadOnlyList<PurchaseProductUpsellGroup> upsellGroups,
      IReadOnlyList<PurchaseProductIngredient> ingredients,
      IReadOnlyList<PurchaseProductAddOnGroup> addOnGroups,
      IReadOnlyList<PurchaseProductSettings> settings,
      IReadOnlyList<PurchaseProductDiscount> discounts,
      IReadOnlyList<PurchaseProductSubProduct> subProducts,
      IReadOnlyList<PurchaseProductPriceOverride> priceOverrides)
    {
      this.Id = id;
      this.Product = product;
      this.Price = price;
      this.MaterialCost = materialCost;
      this.IsOpenPrice = isOpenPrice;
      this.CombineProducts = combineProducts;
      this.CourseId = courseId;
      this.Taxes = taxes;
      this.OutletShares = outletShares;
      this.Prices = prices;
      this.UpsellGroups = upsellGroups;
      this.Ingredients = ingredients;
      this.AddOnGroups = addOnGroups;
      this.Settings = settings;
      this.Discounts = discounts;
      this.SubProducts = subProducts;
      this.PriceOverrides = priceOverrides;
    }

    public Guid Id { get; }

    public OrderedProduct Product { get; }

    public PricePerUnitMoney Price { get; }

    public PricePerUnitMoney MaterialCost { get; }

    public bool IsOpenPrice { get; }

    public bool CombineProducts { get; }

    public Guid? CourseId { get; }

    public IReadOnlyList<PurchaseProductTax> Taxes { get; }

    public IReadOnlyList<PurchaseProductOutletShare> OutletShares { get; }

    public IReadOnlyList<PurchaseProductPrice> Prices { get; }

    public IReadOnlyList<PurchaseProductUpsellGroup> UpsellGroups { get; }

    public IReadOnlyList<PurchaseProductIngredient> Ingredients { get; }

    public IReadOnlyList<PurchaseProductAddOnGroup> AddOnGroups { get; }

    public IReadOnlyList<PurchaseProductSettings> Settings { get; }

    public IReadOnlyList<PurchaseProductDiscount> Discounts { get; }

    public IReadOnlyList<PurchaseProductSubProduct> SubProducts { get; }

    public IReadOnlyList<PurchaseProductPriceOverride> PriceOverrides { get; }

    /// <summary>
    /// The only settable property, so archive data can be attached after construction.
    /// </summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }

    public static DiscountValue GetValueForProductByPrecedence(
      IReadOnlyList<PurchaseProductDiscount> discounts,
      Guid discountId,
      Guid outletId)
    {
      // Takes the first discount whose id matches and whose outlet list contains the outlet; if
      // none matches, the discount counts as not used.
      PurchaseProductDiscount productDiscount = discounts.FirstOrDefault(i => i.Id == discountId && i.OutletIds.Contains(outletId));
      if (productDiscount == null)
        return DiscountValue.NotUsed;
      // Precedence is AllValue, then ProductValue, then ProductGroupValue: with All null, Product
      // 10 and ProductGroup 5, the value is 10.
      decimal? value = productDiscount.AllValue ?? productDiscount.ProductValue ?? productDiscount.ProductGroupValue;
      if (value.HasValue)
      {
        // A Percentage type with value 10 yields a PercentValue of 10, and Currency wraps the same
        // number as a positive decimal; any other type throws NotSupportedException.
        switch (productDiscount.Type)
        {
          case DiscountTypes.Percentage:
            return new DiscountValue(new PercentValue(value.Value));
          case DiscountTypes.Currency:
            return new DiscountValue(new DecimalPositiveValue(value.Value));
          default:
            throw new NotSupportedException($"Discount type {productDiscount.Type} is not supported!");
        }
      }
      else
        return DiscountValue.NotUsed;
    }

    public bool IsOutletSpecific(Guid outletId)
    {
      IReadOnlyList<PurchaseProductOutletShare> outletShares = this.OutletShares;
      // A null share list counts as not outlet-specific; a match needs both the outlet id and the
      // OutletSpecific share type.
      return outletShares != null && outletShares.Any(i => i.OutletId == outletId && i.ShareType == ProductShareTypes.OutletSpecific);
    }

    public PurchaseProductSettings GetSettingsByOutlet(Guid? outletId)
    {
      // With no outlet, only the general settings row applies; may return null if none exists.
      if (!outletId.HasValue)
        return this.Settings.FirstOrDefault(i => !i.OutletId.HasValue);
      // An outlet-specific row wins; otherwise it falls back to the general row, so the result can
      // still be null when neither exists.
      PurchaseProductSettings settingsByOutlet = this.Settings.FirstOrDefault(i => i.OutletId.HasValue && i.OutletId.Value == outletId.Value);
      if (settingsByOutlet == null)
        settingsByOutlet = this.Settings.FirstOrDefault(i => !i.OutletId.HasValue);
      return settingsByOutlet;
    }

    public (IEnumerable<ProductModification> modificationSpecs, List<AddOnProduct> addOnProductSpecs) BuildModificationSpecs(
      IReadOnlyCollection<IProductModificationSpecifier> modifications,
      IReadOnlyCollection<IAddOnSaleItemSpecifier> addOnSaleItemSpecs,
      List<(Guid addOnGroupId, OrderedProduct product)> addOnProductSaleItems,
      Guid? outletId,
      OrderFormats orderFormat)
    {
      // With nothing requested, it returns empty results without reading settings or add-on
      // groups.
      if (modifications.Count == 0 && addOnSaleItemSpecs.Count == 0)
        return (Array.Empty<ProductModification>(), new List<AddOnProduct>());
      // Counts only removals that are subject to a maximum, so dynamic-pricing credit can stop
      // after the limit.
      int removedIngredientCount = 0;
      PurchaseProductSettings settingsByOutlet = this.GetSettingsByOutlet(outletId);
      List<ProductModification> modificationSpecs = new List<ProductModification>();
      List<AddOnProduct> addOnProductSpecs = new List<AddOnProduct>();
      // Free amounts are totalled per add-on group across all modifications and add-on items
      // first, because each item's price depends on the group total, not on its own free amount.
      Dictionary<Guid, Quantity> consolidatedFreeAmounts = PurchaseProduct.CalculateConsolidatedFreeAmounts(modifications, addOnSaleItemSpecs);
      foreach (IProductModificationSpecifier modification in modifications)
      {
        ProductModification productModification = null;
        if (ProductModificationTypes.IsAdd(modification.Modification))
        {
          if (modification.AddAddOnGroupId.HasValue)
          {
            // An add needs a matching add-on group and an ingredient in it; otherwise
            // productModification stays null and the request is rejected below.
            PurchaseProductAddOnGroup addOnGroup = this.AddOnGroups.FirstOrDefault(i => i.Id == modification.AddAddOnGroupId.Value);
            PurchaseProductAddOnGroupIngredient addOnGroupIngredient = addOnGroup?.Ingredients?.FirstOrDefault(i => modification.IngredientId.HasValue && i.Id == modification.IngredientId.Value);
            if (addOnGroupIngredient != null)
            {
              Money price;
              // When the group's total free amount is zero, the ingredient's own price or its
              // ingredient price is charged; if any item in the group has a free amount, every add
              // in that group uses AfterFreePrice.
              if (consolidatedFreeAmounts.GetValueOrDefault(modification.AddAddOnGroupId.Value, Quantity.Zero) == Quantity.Zero)
              {
                if (addOnGroupIngredient.HasOwnPrice)
                  price = addOnGroupIngredient.OwnPrice;
                else
                  price = addOnGroupIngredient.IngredientPrice;
              }
              else
                price = addOnGroup.AfterFreePrice;
              // The sort position nests the ingredient under its group: group position 2 and
              // ingredient position 5 give 2 * 10000 + 5 = 20005.
              productModification = ProductModification.CreateAddIngredientModification(new ProductIngredient(addOnGroupIngredient.Id, new Name(addOnGroupIngredient.Name), addOnGroupIngredient.LocalizedNames), new ProductAddOnGroup(addOnGroup.Id, new Name(addOnGroup.Name), addOnGroup.LocalizedCustomerFacingNames), modification.Quantity.CopyOf(), modification.FreeAmount.CopyOf(), price.Amount, addOnGroupIngredient.MaterialCost?.Amount ?? Decimal.Zero, new SortPosition(new int?(addOnGroup.Position.Position * 10000 + addOnGroupIngredient.Position.Position)));
            }
          }
        }
        else if (ProductModificationTypes.IsRemove(modification.Modification))
        {
          // Mandatory ingredients are never matched, so removing one ends in the
          // BadRequestException below.
          PurchaseProductIngredient productIngredient = modification.IngredientId.HasValue ? this.Ingredients.FirstOrDefault(i => i.Id == modification.IngredientId.Value && !i.IsMandatory) : null;
          if (productIngredient != null)
          {
            int? maximumIngredients = settingsByOutlet?.MaximumIngredientsForDynamicAddons;
            // Without a maximum, or with a maximum of 0, each removal gets the FlipAmount price
            // when dynamic pricing is on, and zero otherwise.
            if (!maximumIngredients.HasValue || maximumIngredients.Value == 0)
            {
              productModification = ProductModification.CreateRemoveIngredientModification(new ProductIngredient(productIngredient.Id, new Name(productIngredient.Name), productIngredient.LocalizedNames), settingsByOutlet != null && settingsByOutlet.AllowDynamicPricing ? productIngredient.Price.FlipAmount().Amount : Decimal.Zero, Decimal.Zero, productIngredient?.Position?.CopyOf() ?? SortPosition.Zero);
            }
            else
            {
              // settingsByOutlet is non-null here because maximumIngredients only has a value when
              // settings were found.
              ++removedIngredientCount;
              ProductIngredient removedIngredient = new ProductIngredient(productIngredient.Id, new Name(productIngredient.Name), productIngredient.LocalizedNames);
              // Only the first maximum removals get the price: with a maximum of 2 and three
              // removals, the third is priced at zero.
              Decimal price = settingsByOutlet.AllowDynamicPricing && removedIngredientCount <= maximumIngredients.Value ? productIngredient.Price.FlipAmount().Amount : Decimal.Zero;
              productModification = ProductModification.CreateRemoveIngredientModification(removedIngredient, price, Decimal.Zero, productIngredient?.Position?.CopyOf() ?? SortPosition.Zero);
            }
          }
        }
        else if (ProductModificationTypes.IsReplace(modification.Modification))
        {
          // A replace needs both the original ingredient and one of its listed replacements; the
          // price comes from the replacement for this outlet and order format.
          PurchaseProductIngredient productIngredient = this.Ingredients.FirstOrDefault(i => modification.IngredientId.HasValue && i.Id == modification.IngredientId.Value);
          PurchaseProductReplacementIngredient replacementIngredient = productIngredient?.Replacements?.FirstOrDefault(i => modification.ReplaceIngredientId.HasValue && i.Id == modification.ReplaceIngredientId.Value);
          if (replacementIngredient != null)
            productModification = ProductModification.CreateReplaceIngredientModification(new ProductIngredient(productIngredient.Id, new Name(productIngredient.Name), productIngredient.LocalizedNames), new ProductIngredient(replacementIngredient.Id, new Name(replacementIngredient.Name), replacementIngredient.LocalizedNames), replacementIngredient.GetPrice(outletId, orderFormat).Amount, replacementIngredient.MaterialCost?.Amount ?? Decimal.Zero, replacementIngredient?.Position?.CopyOf() ?? SortPosition.Zero);
        }
        // Any modification that matched no branch or found no data aborts the whole build, so one
        // bad entry rejects the request.
        if (productModification == null)
          throw new BadRequestException("A modification " + modification.Modification + " is not valid!");
        modificationSpecs.Add(productModification);
      }
      // Add-on items whose group or variant is not found are skipped without an error, unlike
      // modifications.
      foreach (IAddOnSaleItemSpecifier addOnSaleItem in addOnSaleItemSpecs)
      {
        PurchaseProductAddOnGroup addOnGroup = this.AddOnGroups.FirstOrDefault(x => x.Id == addOnSaleItem.AddOnGroupId);
        PurchaseProductAddOnGroupProduct groupProductByVariant = addOnGroup?.Products?.FirstOrDefault(x => x.ProductVariantId == addOnSaleItem.VariantId);
        if (groupProductByVariant != null)
        {
          (Guid addOnGroupId, OrderedProduct product) saleItem = addOnProductSaleItems.FirstOrDefault(x => x.product.VariantId == addOnSaleItem.VariantId && x.addOnGroupId == addOnSaleItem.AddOnGroupId);
          PricePerUnit price;
          // The same free-amount rule as for added ingredients: a zero group total uses the own
          // price or the variant price, otherwise AfterFreePrice with a zero second component.
          if (consolidatedFreeAmounts.GetValueOrDefault(addOnSaleItem.AddOnGroupId, Quantity.Zero) == Quantity.Zero)
            price = !groupProductByVariant.HasOwnPrice ? groupProductByVariant.ProductVariantPrice.ToPricePerUnit() : new PricePerUnit(groupProductByVariant.OwnPrice.Amount, Decimal.Zero);
          else
            price = new PricePerUnit(addOnGroup.AfterFreePrice.Amount, Decimal.Zero);
          AddOnProduct addOnProduct = new AddOnProduct(saleItem.product, addOnSaleItem.Quantity, addOnSaleItem.UnitQuantity, addOnSaleItem.Unit, price, new IdName(addOnGroup.Id, addOnGroup.Name), addOnGroup.LocalizedCustomerFacingNames, addOnSaleItem.FreeAmount, groupProductByVariant.ProductPosition.CopyOf());
          addOnProductSpecs.Add(addOnProduct);
        }
      }
      return (modificationSpecs, addOnProductSpecs);
    }

    public (PricePerUnitMoney price, PricePerUnitMoney materialCost, bool ownPrice) GetVariantPriceAndMaterialCost(
      Guid outletId,
      string timeZoneId,
      OrderFormats orderFormat,
      ClientAppTypes clientAppType,
      Guid? upsellGroupId,
      ref Guid? pricePresetId)
    {
      // Convenience overload with no guest group and no sub-product variant selection.
      return this.GetVariantPriceAndMaterialCost(outletId, timeZoneId, orderFormat, clientAppType, upsellGroupId, null, null, ref pricePresetId);
    }

    public (PricePerUnitMoney price, PricePerUnitMoney materialCost, bool ownPrice) GetVariantPriceAndMaterialCost(
      Guid outletId,
      string timeZoneId,
      OrderFormats orderFormat,
      ClientAppTypes clientAppType,
      Guid? upsellGroupId,
      Guid? guestGroupId,
      IReadOnlyDictionary<Guid, Guid>? subProductVariantSelection,
      ref Guid? pricePresetId)
    {
      // Precedence: summed sub-products for a multi-product without base price, then a time-valid
      // price preset, then the upsell group's own price, then an outlet price override, then the
      // base Price and MaterialCost.
      if (this.Product.ProductType == ProductTypes.MultiProduct && !this.Product.UseBasePrice)
      {
        PricePerUnitMoney price = PricePerUnitMoney.Zero();
        PricePerUnitMoney materialCost = PricePerUnitMoney.Zero();
        foreach (PurchaseProductSubProduct subProduct in this.SubProducts)
        {
          Guid variantId;
          if (subProduct.ProductVariantId.HasValue)
          {
            variantId = subProduct.ProductVariantId.Value;
          }
          else
          {
            Guid selectedVariantId;
            // An explicit selection keyed by sub-product id wins; otherwise the variant flagged as
            // main is used, and First throws when no variant is flagged.
            variantId = subProductVariantSelection != null && subProductVariantSelection.TryGetValue(subProduct.Id, out selectedVariantId) ? selectedVariantId : subProduct.SubProductVariants.First(v => v.IsMainVariant).Id;
          }
          (PricePerUnitMoney subProductPrice, PricePerUnitMoney subProductMaterialCost) = this.GetSubProductPriceAndMaterialCost(outletId, subProduct.Id, variantId);
          price += subProductPrice;
          materialCost += subProductMaterialCost;
        }
        // ownPrice is true only on the upsell-group path.
        return (price, materialCost, false);
      }
      IEnumerable<PurchaseProductPrice> source = this.Prices.Where(i =>
      {
        // Prices are matched against the outlet only when the product is outlet-specific there;
        // otherwise only general prices with a null outlet qualify, and both order format and
        // client type must be among the flags.
        Guid? priceOutletId = this.IsOutletSpecific(outletId) ? outletId : null;
        return i.OutletId == priceOutletId && i.OrderFormat.HasFlag(orderFormat) && i.ClientTypes.HasFlag(clientAppType);
      });
      if (source.Any())
      {
        PurchaseProductPrice pricePreset = PurchaseProduct.SelectPricePreset(PurchaseProduct.GetApplicablePrices(source, DateTime.UtcNow, timeZoneId), guestGroupId);
        if (pricePreset != null)
        {
          // The ref argument is written only when a preset is chosen; on every other path it keeps
          // the caller's value.
          pricePresetId = pricePreset.Id;
          return (pricePreset.Price, this.MaterialCost, false);
        }
      }
      if (upsellGroupId.HasValue)
      {
        PurchaseProductUpsellGroup productUpsellGroup = this.UpsellGroups.FirstOrDefault(i => i.Id == upsellGroupId.Value);
        if (productUpsellGroup != null && productUpsellGroup.HasOwnPrice)
          return (productUpsellGroup.Price, this.MaterialCost, true);
      }
      if (this.PriceOverrides != null && this.PriceOverrides.Count > 0)
      {
        // An override must name this outlet explicitly and include the order format flag; a row
        // with no outlet never matches.
        PurchaseProductPriceOverride productPriceOverride = this.PriceOverrides.FirstOrDefault(i => i.OutletId.HasValue && i.OutletId.Value == outletId && i.OrderFormat.HasFlag(orderFormat));
        if (productPriceOverride != null)
          return (productPriceOverride.Price, productPriceOverride.MaterialCost, false);
      }
      return (this.Price, this.MaterialCost, false);
    }

    public (PricePerUnitMoney pricePerUnitMoney, PricePerUnitMoney materialCost) GetSubProductPriceAndMaterialCost(
      Guid outletId,
      Guid subProductId,
      Guid variantId)
    {
      PurchaseProductSubProduct subProduct = this.SubProducts.FirstOrDefault(sub => sub.Id == subProductId);
      // A sub-product id that is not on this product throws.
      if (subProduct == null)
        throw new ArgumentNullException(nameof (subProduct));
      PurchaseProductSubProductVariant productSubProductVariant = subProduct.SubProductVariants.First(v => v.Id == variantId);
      if (productSubProductVariant == null)
        throw new ArgumentNullException("variant");
      // Base-price products price each sub-product at zero in the variant's currency, so only the
      // main price counts.
      if (this.Product.UseBasePrice)
      {
        string currencyCode = productSubProductVariant.Price.UnitPrice.CurrencyCode;
        return (PricePerUnitMoney.Zero(currencyCode), PricePerUnitMoney.Zero(currencyCode));
      }
      // An outlet override with UseOverridePrice beats the sub-product's own override; after that,
      // the variant's override or regular price and cost are used.
      PurchaseProductSubProductOverride productSubProductOverride = subProduct.OutletOverrides.FirstOrDefault(outletOverride => outletOverride.OutletId == outletId);
      if (productSubProductOverride != null && productSubProductOverride.UseOverridePrice)
        return (productSubProductOverride.Price, productSubProductOverride.MaterialCost);
      return subProduct.UseOverridePrice ? (productSubProductVariant.OverridePrice, productSubProductVariant.OverrideMaterialCost) : (productSubProductVariant.Price, productSubProductVariant.MaterialCost);
    }

    /// <summary>
    /// Returns true for every change type.
    /// </summary>
    public bool GetShouldBeSynced(ChangeType changeType) => true;

    /// <summary>
    /// The product itself serves as its archive model.
    /// </summary>
    public IArchiveModel CreateArchiveModel() => this;

    private static PurchaseProductPrice? SelectPricePreset(
      IEnumerable<PurchaseProductPrice> applicablePrices,
      Guid? guestGroupId)
    {
      // Materialized once because the input is a lazy iterator that would otherwise rerun the time
      // checks on each pass.
      List<PurchaseProductPrice> list = applicablePrices.ToList();
      if (guestGroupId.HasValue)
      {
        // A price for the given guest group wins; otherwise the first price not tied to any guest
        // group is used, and the result may be null.
        PurchaseProductPrice groupPrice = list.FirstOrDefault(p => p.AppliesToGuestGroup(guestGroupId.Value));
        if (groupPrice != null)
          return groupPrice;
      }
      return list.FirstOrDefault(p => !p.IsGuestGroupSpecific);
    }

    private static IEnumerable<PurchaseProductPrice> GetApplicablePrices(
      IEnumerable<PurchaseProductPrice> purchaseProductPrices,
      DateTime dateTime,
      string timeZoneId)
    {
      // Yields in Position order, so the lowest-positioned price that passes wins in
      // SelectPricePreset.
      foreach (PurchaseProductPrice purchaseProductPrice in purchaseProductPrices.OrderBy(p => p.Position))
      {
        // Prices without availability hours, or without a weekday, always pass; otherwise both the
        // weekday and the time period must contain the moment in the given time zone.
        if (purchaseProductPrice.HasAvailabilityHours && purchaseProductPrice.DayOfWeek.HasValue)
        {
          if (!purchaseProductPrice.DayOfWeek.Value.Contains(dateTime, timeZoneId) || !purchaseProductPrice.TimePeriod.Contains(dateTime, timeZoneId))
            continue;
        }
        yield return purchaseProductPrice;
      }
    }

    private static Dictionary<Guid, Quantity> CalculateConsolidatedFreeAmounts(
      IReadOnlyCollection<IProductModificationSpecifier>? modifications,
      IReadOnlyCollection<IAddOnSaleItemSpecifier>? addOnSaleItemSpecs)
    {
      // Keys are add-on group ids; a group that appears nowhere is missing and is read as zero by
      // the callers.
      Dictionary<Guid, Quantity> consolidatedFreeAmounts = new Dictionary<Guid, Quantity>();
      if (modifications != null)
      {
        // Only add-on group additions count; removals and replacements carry no group id and are
        // ignored.
        foreach (IProductModificationSpecifier modification in modifications.Where(m => m.AddAddOnGroupId.HasValue))
        {
          Guid key = modification.AddAddOnGroupId.Value;
          Quantity quantity;
          // The first entry for a group starts from CopyOf its free amount and later ones are
          // added, so modifications with 1 and 0 plus an add-on item with 2 in one group give 3.
          if (consolidatedFreeAmounts.TryGetValue(key, out quantity))
            consolidatedFreeAmounts[key] = quantity + modification.FreeAmount;
          else
            consolidatedFreeAmounts[key] = modification.FreeAmount.CopyOf();
        }
      }
      if (addOnSaleItemSpecs != null)
      {
        foreach (IAddOnSaleItemSpecifier addOnSaleItemSpec in addOnSaleItemSpecs)
        {
          Guid addOnGroupId = addOnSaleItemSpec.AddOnGroupId;
          Quantity quantity;
          if (consolidatedFreeAmounts.TryGetValue(addOnGroupId, out quantity))
            consolidatedFreeAmounts[addOnGroupId] = quantity + addOnSaleItemSpec.FreeAmount;
          else
            consolidatedFreeAmounts[addOnGroupId] = addOnSaleItemSpec.FreeAmount.CopyOf();
        }
      }
      return consolidatedFreeAmounts;
    }
  }
}
