/*
 * Describes one change to a product's ingredients: "Add", "Remove" or "Replace". The kind is held
 * as a string that later properties switch on. The three static factories check their inputs and
 * call the constructor with the fields each kind uses. The constructor itself accepts any
 * non-blank string. TotalCost and TotalMaterialCost turn a modification into money, and
 * SumModificationCosts adds these costs for a product quantity. ToString and GetLocalizedModel
 * present it in a given language.
 */
using Weltetor.Wildcat.Shared.Extensions;
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Exceptions;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Sales
{
    [ProtoContract]
    public class ProductModification : ValueObject<ProductModification>
    {
        [ProtoMember(1)]
        public string Modification { get; private set; }

        [ProtoMember(2)]
        public decimal Cost { get; private set; }

        [ProtoMember(3)]
        public decimal MaterialCost { get; private set; }

        [ProtoMember(4)]
        public SortPosition Position { get; private set; }

        [ProtoMember(5)]
        public ProductIngredient Ingredient { get; private set; }

        [ProtoMember(6)]
        public ProductIngredient Replacement { get; private set; }

        [ProtoMember(7)]
        public ProductAddOnGroup AddOnGroup { get; private set; }

        [ProtoMember(8)]
        public Quantity Quantity { get; private set; }

        [ProtoMember(9)]
        public Quantity FreeAmount { get; private set; }

        /// <summary>
        /// The constructor does not check that the string is one of the three known kinds. Another
        /// value is accepted here, but it makes TotalCost and TotalMaterialCost throw and makes
        /// ToString return an empty string.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public ProductModification(
            string modification,
            decimal cost,
            decimal materialCost,
            SortPosition position,
            ProductIngredient ingredient,
            ProductIngredient replacement,
            ProductAddOnGroup addOnGroup,
            Quantity quantity,
            Quantity freeAmount)
        {
            if (modification.IsNullEmptyOrWhiteSpace())
            {
                throw new BadRequestException("The modification cannot be null, empty or white space!");
            }

            Modification = modification;
            Cost = cost;
            MaterialCost = materialCost;
            // Position and Ingredient are required for every kind. Replacement and AddOnGroup may
            // be null.
            Position = position ?? throw new ArgumentNullException(nameof(position));
            Ingredient = ingredient ?? throw new ArgumentNullException(nameof(ingredient));
            Replacement = replacement;
            AddOnGroup = addOnGroup;
            // Remove and Replace pass null quantities, so they end up with Quantity.Zero instead
            // of null.
            Quantity = quantity ?? Quantity.Zero;
            FreeAmount = freeAmount ?? Quantity.Zero;
        }

        private ProductModification() { }

        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public decimal TotalCost
        {
            get
            {
                // The switch matches case-sensitively. Only Add scales by the charged quantity.
                // For example, Cost 1.50 with Quantity 3 and FreeAmount 1 gives 1.50 × 2 = 3.00.
                return Modification switch
                {
                    "Add" => Cost * (Quantity - FreeAmount).Value,
                    "Remove" => Cost,
                    "Replace" => Cost,
                    _ => throw new NotSupportedException($"Modification {Modification} is not supported")
                };
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public decimal TotalMaterialCost
        {
            get
            {
                // Material cost uses the full quantity, free units included. For example,
                // MaterialCost 0.40 with Quantity 3 gives 1.20.
                return Modification switch
                {
                    "Add" => MaterialCost * Quantity.Value,
                    "Remove" => MaterialCost,
                    "Replace" => MaterialCost,
                    _ => throw new NotSupportedException($"Modification {Modification} is not supported")
                };
            }
        }

        public static bool AreModificationsEqual(string modificationOne, string modificationTwo)
        {
            // Compares ignoring case, unlike the switch statements in this class.
            return string.Compare(modificationOne, modificationTwo, true) == 0;
        }

        public static ProductModification CreateAddIngredientModification(ProductIngredient ingredientToAdd, ProductAddOnGroup addOnGroup, Quantity quantity, Quantity freeAmount, decimal cost, decimal materialCost, SortPosition position)
        {
            if (ingredientToAdd == null) { throw new ArgumentNullException(nameof(ingredientToAdd)); }
            if (addOnGroup == null) { throw new ArgumentNullException(nameof(addOnGroup)); }
            if (quantity == null) { throw new ArgumentNullException(nameof(quantity)); }
            if (freeAmount == null) { throw new ArgumentNullException(nameof(freeAmount)); }
            // Checked so that the charged quantity, Quantity minus FreeAmount, used by TotalCost
            // is not negative.
            if (freeAmount > quantity)
            {
                throw new BadRequestException("Free amount cannot be more than quantity!");
            }
            return new ProductModification(
                "Add",
                cost,
                materialCost,
                position,
                ingredientToAdd,
                null,
                addOnGroup,
                quantity,
                freeAmount
            );
        }


        public static ProductModification CreateRemoveIngredientModification(ProductIngredient ingredientToRemove, decimal cost, decimal materialCost, SortPosition position)
        {
            if (ingredientToRemove == null) { throw new ArgumentNullException(nameof(ingredientToRemove)); }
            return new ProductModification(
                "Remove",
                cost,
                materialCost,
                position,
                ingredientToRemove,
                null,
                null,
                null,
                null
            );
        }

        public static ProductModification CreateReplaceIngredientModification(ProductIngredient ingredientToReplace, ProductIngredient ingredientReplacement, decimal cost, decimal materialCost, SortPosition position)
        {
            if (ingredientToReplace == null) { throw new ArgumentNullException(nameof(ingredientToReplace)); }
            if (ingredientReplacement == null) { throw new ArgumentNullException(nameof(ingredientReplacement)); }
            return new ProductModification(
                "Replace",
                cost,
                materialCost,
                position,
                ingredientToReplace,
                ingredientReplacement,
                null,
                null,
                null
            );
        }

        /// <summary>
        /// A null sequence gives 0. Each TotalCost is multiplied by the product quantity. For
        /// example, costs 3.00 and 0.50 with quantity 2 give 7.00.
        /// </summary>
        public static decimal SumModificationCosts(IEnumerable<ProductModification> modifications, decimal quantity)
        {
            if (modifications == null) { return 0; }

            decimal modificationTotalCost = default;
            foreach (var modification in modifications)
            {
                modificationTotalCost += modification.TotalCost * quantity;
            }

            return modificationTotalCost;
        }

        public override string ToString()
        {
            // Add shows "+ " and the name when the quantity equals Quantity.One, otherwise "+3x "
            // and the name. Remove shows "-" and the name; Replace shows "old -> new". Unknown
            // kinds give an empty string.
            return Modification switch
            {
                "Add" =>
                    Quantity == Quantity.One
                    ? $"+ {Ingredient.Name}"
                    : $"+{Quantity}x {Ingredient.Name}",

                "Remove" =>
                    $"-{Ingredient.Name}",

                "Replace" =>
                    $"{Ingredient.Name} -> {Replacement.Name}",

                _ => string.Empty
            };
        }

        public string ToString(LanguageCode languageCode)
        {
            // A null language falls back to the unlocalized text above.
            if (languageCode == null)
            {
                return ToString();
            }

            return Modification switch
            {
                "Add" =>
                    Quantity == Quantity.One
                    ? "+ " + Ingredient.GetLocalizedName(languageCode)
                    : $"+{Quantity}x {Ingredient.GetLocalizedName(languageCode)}",

                "Remove" =>
                    "-" + Ingredient.GetLocalizedName(languageCode),

                "Replace" =>
                    Ingredient.GetLocalizedName(languageCode) + " -> " + Replacement.GetLocalizedName(languageCode),

                _ => string.Empty
            };
        }

        /// <summary>
        /// Returns a copy whose Ingredient and Replacement carry names for the language. The
        /// constructor checks run again on the new object.
        /// </summary>
        public ProductModification GetLocalizedModel(LanguageCode languageCode)
        {
            return new ProductModification(Modification,
                                           Cost,
                                           MaterialCost,
                                           Position?.CopyOf(),
                                           Ingredient?.GetLocalizedModel(languageCode),
                                           Replacement?.GetLocalizedModel(languageCode),
                                           AddOnGroup?.CopyOf(),
                                           Quantity?.CopyOf(),
                                           FreeAmount?.CopyOf());
        }

        /// <summary>
        /// Goes through the constructor, so its checks and the Quantity.Zero defaults apply to the
        /// copy as well.
        /// </summary>
        public override ProductModification CopyOf()
        {
            return new ProductModification(Modification,
                                           Cost,
                                           MaterialCost,
                                           Position?.CopyOf(),
                                           Ingredient?.CopyOf(),
                                           Replacement?.CopyOf(),
                                           AddOnGroup?.CopyOf(),
                                           Quantity?.CopyOf(),
                                           FreeAmount?.CopyOf());
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Modification;
            yield return Cost;
            yield return MaterialCost;
            yield return Position;
            yield return Ingredient;
            yield return Replacement;
            yield return AddOnGroup;
            yield return Quantity;
            yield return FreeAmount;
        }
    }
}
