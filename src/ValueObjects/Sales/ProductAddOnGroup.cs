/*
 * Add-on group identified by a non-empty Guid, with a plain name and optional localized
 * customer-facing names. The display text falls back to the plain name when no localized text is
 * found.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Sales
{
    [ProtoContract]
    public class ProductAddOnGroup : ValueObject<ProductAddOnGroup>
    {
        [ProtoMember(1)]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        public string Name { get; private set; }

        [ProtoMember(3)]
        public LocalizedString LocalizedCustomerFacingNames { get; private set; }

        /// <summary>
        /// Name arrives as a Name value object, and only its text is stored. An empty Guid throws
        /// BadRequestException.
        /// </summary>
        public ProductAddOnGroup(Guid id, Name name, LocalizedString localizedCustomerFacingNames)
        {
            Id = id != Guid.Empty ? id : throw new BadRequestException("id");
            Name = name.Value;
            LocalizedCustomerFacingNames = localizedCustomerFacingNames;
        }

        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public ProductAddOnGroup(Guid id, string name, LocalizedString localizedCustomerFacingNames) : this(id, new Name(name), localizedCustomerFacingNames) { }

        private ProductAddOnGroup() { }

        public string GetLocalizedCustomerFacingName(LanguageCode languageCode)
        {
            // Falls back to Name when there are no localized names, or when the lookup for the
            // language code returns null. A null languageCode passes a null code to the lookup.
            return LocalizedCustomerFacingNames?.GetValueOrDefault(languageCode?.Code) ?? Name;
        }

        public override ProductAddOnGroup CopyOf()
        {
            // Name is wrapped again here, so copying goes through the same checks as construction.
            return new ProductAddOnGroup(Id, new Name(Name), LocalizedCustomerFacingNames?.CopyOf());
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Id;
            yield return Name;
            yield return LocalizedCustomerFacingNames;
        }
    }
}
