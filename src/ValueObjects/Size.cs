/*
 * Stores a product's height, width and length in whole centimetres. Each dimension passes its own
 * check in the constructor, which rejects zero and negative values. Any Size built through the
 * constructor therefore has all three dimensions at least 1.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    /// <summary>
    /// A product size representatino
    /// </summary>
    [ProtoContract]
    public class Size : ValueObject<Size>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public Size(int height, int width, int length)
        {
            // The checks run in order height, width, length, so when several values are bad the
            // height error is reported first.
            Height = ValidateHeight(height);
            Width = ValidateWidth(width);
            Length = ValidateLength(length);
        }

        /// <summary>
        /// Private, so outside code cannot build a Size without passing the dimension checks.
        /// </summary>
        Size() { }

        /// <summary>
        /// Height in centimeter
        /// </summary>
        [ProtoMember(1)]
        public int Height { get; private set; }

        /// <summary>
        /// Width in centimeter
        /// </summary>
        [ProtoMember(2)]
        public int Width { get; private set; }

        /// <summary>
        /// Length in centimeter
        /// </summary>
        [ProtoMember(3)]
        public int Length { get; private set; }

        public override Size CopyOf()
        {
            // The copy goes through the public constructor, so the checks run again on it.
            return new Size(Height, Width, Length);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Height;
            yield return Width;
            yield return Length;
        }

        private int ValidateHeight(int height)
        {
            if (height <= 0)
            {
                throw new ArgumentException($"Height cannot be less than or equal to zero");
            }

            return height;
        }

        private int ValidateWidth(int width)
        {
            if (width <= 0)
            {
                throw new ArgumentException("Width cannot be less than or equal to zero");
            }

            return width;
        }

        private int ValidateLength(int length)
        {
            if (length <= 0)
            {
                throw new ArgumentException($"Length cannot be less or than equal to zero");
            }
            return length;
        }
    }
}
