using Newtonsoft.Json;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Extensions;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    /// <summary>
    /// The Name class is a definition of valid names. A valid name can never be null, empty or white space
    /// 
    /// A name can be:
    /// 
    /// Venue
    /// Product
    /// Affair Program
    /// Seating Place(s)
    /// Group (Grupp)
    /// 
    /// Not valid:
    /// 
    /// Reserved Seat Name (not reserved seat name [part of multi pack] or reserved seat range name)
    /// Reserved seat range name
    /// </summary>
    [ProtoContract]
    public class Name : ValueObject<Name>
    {
        [JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public Name(string value)
        {
            // The same rule as in the summary; protobuf deserialization bypasses this check
            // through the private constructor.
            if (value.IsNullEmptyOrWhiteSpace())
            {
                throw new ArgumentException("A name (" + value + ") is not valid! A name must be not null, not empty and not white space string.");
            }

            Value = value;
        }

        // For protobuf-net
        private Name() { }

        [ProtoMember(1)]
        public string Value { get; private set; }

        public override Name CopyOf()
        {
            // A Name read from protobuf may have an empty Value. The check keeps CopyOf from
            // throwing on that case.
            if (string.IsNullOrEmpty(Value)) return new Name();

            return new Name(Value);
        }

        public override string ToString()
        {
            return Value;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Value;
        }
    }
}
