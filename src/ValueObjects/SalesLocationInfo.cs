/*
 * Identifies a sales location by an optional id and a location type, with a subclass that adds a
 * name. Protobuf carries the subclass in field 100 of the base contract. Both classes build their
 * equality from components, and the subclass adds its name to the base ones.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract(IgnoreUnknownSubTypes = true)]
    [ProtoInclude(100, typeof(SalesLocationInfoWithName))]
    public class SalesLocationInfo : ValueObject<SalesLocationInfo>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public SalesLocationInfo(Guid? salesLocationId, SalesLocationTypes type)
        {
            // A null id is allowed and marks an unknown location; only Guid.Empty is rejected.
            SalesLocationId = salesLocationId == Guid.Empty
                ? throw new ArgumentException(nameof(salesLocationId))
                : salesLocationId;

            Type = type;
        }

        protected SalesLocationInfo() { }

        /// <summary>
        /// The only built-in instance with a null id; a new one is created on each read.
        /// </summary>
        public static SalesLocationInfo Unknown => new SalesLocationInfo(null, SalesLocationTypes.None);

        [ProtoMember(1)]
        public Guid? SalesLocationId { get; protected set; }

        [ProtoMember(2)]
        public SalesLocationTypes Type { get; protected set; }

        public override SalesLocationInfo CopyOf()
        {
            return new SalesLocationInfo(SalesLocationId, Type);
        }

        public bool IsUnknown()
        {
            // Compares against a freshly built Unknown, that is, a null id with type None.
            return this == Unknown;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return SalesLocationId;
            yield return Type;
        }
    }

    [ProtoContract]
    public class SalesLocationInfoWithName : SalesLocationInfo
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public SalesLocationInfoWithName(Guid? salesLocationId, SalesLocationTypes type, string name)
            : base(salesLocationId, type)
        {
            Name = name;
        }

        /// <summary>
        /// Copies the id and type from an existing location, which passes them through the base
        /// validation again.
        /// </summary>
        public SalesLocationInfoWithName(SalesLocationInfo salesLocationInfo, string name)
            : base(salesLocationInfo.SalesLocationId, salesLocationInfo.Type)
        {
            Name = name;
        }

        protected SalesLocationInfoWithName() { }

        /// <summary>
        /// Tag 101 keeps the derived member apart from the base tags 1 and 2; the base carries this
        /// type in its member 100.
        /// </summary>
        [ProtoMember(101)]
        public string Name { get; private set; }

        public override SalesLocationInfo CopyOf()
        {
            return new SalesLocationInfoWithName(SalesLocationId, Type, Name);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            // Name is yielded before the base components, so two named locations that differ only
            // in name are told apart.
            yield return Name;

            foreach (var component in base.GetEqualityComponents())
            {
                yield return component;
            }
        }
    }
}
