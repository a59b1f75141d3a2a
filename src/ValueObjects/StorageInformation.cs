/*
 * Describes how a product is stored: a temperature in whole degrees Celsius and a Size. The
 * constructor refuses a null size, and CopyOf copies the size as well, so the copy does not share
 * it.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class StorageInformation : ValueObject<StorageInformation>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public StorageInformation(int temperature, Size size)
        {
            Temperature = temperature;
            Size = size ?? throw new ArgumentException(nameof(Size));
        }

        StorageInformation() { }

        /// <summary>
        /// Temperature in celsius
        /// </summary>
        [ProtoMember(1)]
        public int Temperature { get; set; }

        /// <summary>
        /// Size
        /// </summary>
        [ProtoMember(2)]
        public Size Size { get; set; }

        public override StorageInformation CopyOf()
        {
            return new StorageInformation(Temperature, Size.CopyOf());
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Temperature;
            // Size is yielded as a whole, so its own equality decides this part.
            yield return Size;
        }
    }
}
