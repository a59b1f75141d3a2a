/*
 * Reads JSON into the matching OutputBase subclass. ReadJson loads the object, reads its
 * OutputType number, then parses the same JSON again as that concrete type under separate
 * settings. Writing is switched off.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing
{
    public class OutputBaseConverter : JsonConverter
    {
        private static readonly JsonSerializerSettings _specifiedSubclassConversion = new JsonSerializerSettings
        {
            ContractResolver = new OutputBaseSpecifiedConcreteClassConverter()
        };

        /// <summary>
        /// With CanWrite false, the serializer never calls WriteJson and writes these objects with
        /// its default handling.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            // Only the abstract base type itself matches; a concrete subclass type does not pass
            // this check.
            return objectType == typeof(OutputBase);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // The name is matched ignoring case. A missing property gives -1, which reaches the
            // default branch and throws NotSupportedException.
            var outputType = jObject.GetValue("OutputType", StringComparison.OrdinalIgnoreCase)?.Value<int>() ?? -1;

            switch ((OutputTypes)outputType)
            {
                case OutputTypes.OutputText:
                    // The JObject is turned back into text and deserialized as the concrete type,
                    // using the settings above with their own contract resolver.
                    return JsonConvert.DeserializeObject<OutputText>(jObject.ToString(), _specifiedSubclassConversion);
                case OutputTypes.OutputNewLine:
                    return JsonConvert.DeserializeObject<OutputNewLine>(jObject.ToString(), _specifiedSubclassConversion);
                case OutputTypes.OutputSeparator:
                    return JsonConvert.DeserializeObject<OutputSeparator>(jObject.ToString(), _specifiedSubclassConversion);
                case OutputTypes.OutputImage:
                    return JsonConvert.DeserializeObject<OutputImage>(jObject.ToString(), _specifiedSubclassConversion);
                default:
                    throw new NotSupportedException($"Output type {outputType} is not supported.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException("Writing output elements is not supported.");
        }
    }
}
