/*
 * Ingredient with a required non-empty id, a required Name, and optional translations. It can
 * produce a copy whose Name holds the text for a chosen language.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Sales
{
    [ProtoContract]
    public class ProductIngredient : ValueObject<ProductIngredient>
    {
        [ProtoMember(1)]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        public Name Name { get; private set; }

        [ProtoMember(3)]
        public LocalizedString LocalizedNames { get; private set; }

        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public ProductIngredient(Guid id, Name name, LocalizedString localizedNames)
        {
            // An empty Guid throws BadRequestException and a null name throws
            // ArgumentNullException, so every instance has both.
            Id = id != Guid.Empty ? id : throw new BadRequestException("id");
            Name = name ?? throw new ArgumentNullException(nameof(name));
            LocalizedNames = localizedNames;
        }

        private ProductIngredient() { }

        public string GetLocalizedName(LanguageCode languageCode)
        {
            // Falls back to the stored Name when there are no translations or none for the code.
            return LocalizedNames?.GetValueOrDefault(languageCode?.Code) ?? Name.Value;
        }

        public ProductIngredient GetLocalizedModel(LanguageCode languageCode)
        {
            // The new Name holds the localized text, while the same LocalizedNames object is
            // passed on without copying.
            return new ProductIngredient(
                Id,
                new Name(GetLocalizedName(languageCode)),
                LocalizedNames);
        }

        public override ProductIngredient CopyOf()
        {
            return new ProductIngredient(Id, Name.CopyOf(), LocalizedNames?.CopyOf());
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Id;
            yield return Name;
            yield return LocalizedNames;
        }
    }
}
