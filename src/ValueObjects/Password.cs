using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Extensions;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    /// <summary>
    /// The Password class is a definition of valid passwords. A valid password can never be null, empty or white space and has at least six characters
    /// </summary>
    [ProtoContract]
    public class Password : ValueObject<Password>
    {
        [JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public Password(string value)
        {
            if (value.IsNullEmptyOrWhiteSpace())
            {
                throw new ArgumentException("The password cannot not be null, empty or white space string!");
            }

            // Counts UTF-16 characters, so a surrogate pair counts as two.
            if (value.Length < 6)
            {
                throw new ArgumentException("The password must be atleast six characters long");
            }

            Value = value;
        }

        /// <summary>
        /// Public and without validation; it leaves Value null, and CopyOf on such an instance
        /// throws.
        /// </summary>
        public Password()
        {
        }

        [ProtoMember(1)]
        public string Value { get; private set; }

        public override Password CopyOf()
        {
            // Revalidates, so copying a Password read through protobuf with a short or empty Value
            // throws.
            return new Password(Value);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Value;
        }
    }
}
