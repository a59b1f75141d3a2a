/*
 * Serializes T to and from BSON documents and builds MongoDB `$jsonSchema`-style validation
 * documents for it. GetValidationSchema reflects over a type, recursing into nested classes and
 * element types, and caches the result by type GUID. Each schema set through GetValidationSchema
 * or UpdateValidationSchema goes through RebuildPropertyMap, which fills the shared property map,
 * setter maps, chosen constructors and parameter defaults. Deserialize and Serialize read those
 * fields, so Deserialize needs RebuildPropertyMap to have run first: `_parameterProperties` and
 * `_constructor` are only assigned there. Only `_serializationInfo` is guarded by a lock; the
 * other caches and maps are plain collections.
 */
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Serializers;
using Newtonsoft.Json;
using System.Collections;
using System.Reflection;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers
{
    /// <summary>
    /// Acts both as the BSON serializer for T and as a source of per-member serialization info and
    /// validation schemas for other type maps.
    /// </summary>
    public class MongoDbTypeMap<T> : SerializerBase<T>, IBsonDocumentSerializer, IMongoDbTypeMap
    {
        #region Fields
        protected readonly bool _isEnumerable;
        /// <summary>
        /// Cache filled lazily by TryGetMemberSerializationInfo, keyed by the exact member name
        /// asked for, whether that was the CLR name or the JSON name.
        /// </summary>
        protected readonly SortedDictionary<string, BsonSerializationInfo> _serializationInfo;
        /// <summary>
        /// Maps each stored element name to its property. Serialize writes the entries in the
        /// dictionary's sorted key order, not in declaration order, and Deserialize uses it to
        /// choose a typed serializer for each element.
        /// </summary>
        protected readonly SortedDictionary<string, PropertyInfo> _propertyMap;
        /// <summary>
        /// Setters applied after `_constructor` runs. Properties fed through constructor parameters
        /// are removed, so their values are not assigned a second time.
        /// </summary>
        protected readonly SortedDictionary<string, MethodInfo> _setterProperties;
        /// <summary>
        /// Every found setter, including those for constructor parameters, used when Deserialize
        /// falls back to the parameterless constructor.
        /// </summary>
        protected readonly SortedDictionary<string, MethodInfo> _allSetterProperties;
        /// <summary>
        /// Value passed for a constructor parameter when the document lacks its element, keyed by
        /// the matching property's JSON name.
        /// </summary>
        protected readonly SortedDictionary<string, object> _defaultParameterValues;
        protected ConstructorInfo _constructor;
        protected ConstructorInfo _emptyConstructor;
        /// <summary>
        /// JSON names of the constructor's parameters, in parameter order, so Deserialize can fill
        /// its argument array by index.
        /// </summary>
        protected string[] _parameterProperties;
        /// <summary>
        /// Depth at which nested classes stop being expanded: a class at depth 3 gets only its
        /// bsonType and description, with no properties or required list.
        /// </summary>
        private const int MaxRecursion = 3;
        /// <summary>
        /// Built schemas keyed by the GUID of the type they describe, which may differ from T when
        /// a caller passes another property type.
        /// </summary>
        private readonly Dictionary<Guid, BsonDocument> _validationSchema;
        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the resolvers and allocates the empty maps; no constructor or property map
        /// is chosen until a schema is set.
        /// </summary>
        public MongoDbTypeMap(AbstractionTypeResolver typeResolver, TypeMapResolver typeMapResolver)
        {
            _defaultParameterValues = new SortedDictionary<string, object>();
            _setterProperties = new SortedDictionary<string, MethodInfo>();
            _allSetterProperties = new SortedDictionary<string, MethodInfo>();
            _propertyMap = new SortedDictionary<string, PropertyInfo>();
            _serializationInfo = new SortedDictionary<string, BsonSerializationInfo>();

            Type = typeof(T);
            _validationSchema = new Dictionary<Guid, BsonDocument>();
            TypeResolver = typeResolver;
            TypeMapResolver = typeMapResolver;
            _isEnumerable = Type.IsEnumerable();
        }
        #endregion

        #region Properties

        public Type Type { get; init; }
        protected AbstractionTypeResolver TypeResolver { get; }
        protected TypeMapResolver TypeMapResolver { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the cached schema for the type, or builds, applies and caches it. Whatever
        /// propertyType is, RebuildPropertyMap maps the schema's properties onto this map's own
        /// Type.
        /// </summary>
        public BsonDocument GetValidationSchema(Type? propertyType)
        {
            var type = propertyType ?? this.Type;

            if (_validationSchema.TryGetValue(type.GetTypeGuid(), out var validationSchema))
            {
                return validationSchema;
            }

            // RebuildPropertyMap returns its argument, so the built schema is what gets cached.
            validationSchema =  RebuildPropertyMap(BuildValidationSchema(propertyType ?? this.Type));

            _validationSchema.TryAdd(type.GetTypeGuid(), validationSchema);

            return validationSchema;
        }
        /// <summary>
        /// Applies a schema supplied from outside, for example one read back from the database, and
        /// replaces any cached schema for the type.
        /// </summary>
        public void UpdateValidationSchema(BsonDocument validationSchema, Type? propertyType)
        {
            var type = propertyType ?? this.Type;
            // The map is rebuilt before the schema is stored, so if rebuilding throws (no usable
            // constructor, unmatched parameter) the cache keeps its old entry.
            var actualValidationSchema = RebuildPropertyMap(validationSchema) ?? throw new ArgumentNullException(nameof(validationSchema));

            if (_validationSchema.ContainsKey(type.GetTypeGuid()))
            {
                _validationSchema[type.GetTypeGuid()] = actualValidationSchema;
                return;
            }

            _validationSchema.TryAdd(type.GetTypeGuid(), actualValidationSchema);
        }
        /// <summary>
        /// Double-checked lookup: a hit returns without locking, and a miss is checked again under
        /// the lock before the type's properties are scanned.
        /// </summary>
        public bool TryGetMemberSerializationInfo(string memberName, out BsonSerializationInfo serializationInfo)
        {
            if (_serializationInfo.TryGetValue(memberName, out serializationInfo))
            {
                return true;
            }

            lock (_serializationInfo)
            {
                if (_serializationInfo.TryGetValue(memberName, out serializationInfo))
                {
                    return true;
                }

                // Matches the CLR property name first, then the JSON name, so both "Name" and its
                // JSON alias resolve. Each one is cached under its own key.
                var prop = this.Type.GetPublicNonStaticProperties().FirstOrDefault(i => i.Name == memberName)
                    ?? this.Type.GetPublicNonStaticProperties().FirstOrDefault(i => i.GetJsonPropertyName() == memberName);

                if (prop != null)
                {
                    // The element name handed back is the property's JSON name, matching the keys
                    // Serialize writes. A failed lookup is not cached, so it rescans on every
                    // call.
                    var serializer = BsonSerializer.LookupSerializer(prop.PropertyType);

                    if (serializer != null)
                    {
                        _serializationInfo.TryAdd(
                            memberName,
                            new BsonSerializationInfo(
                                prop.GetJsonPropertyName(),
                                serializer,
                                prop.PropertyType));

                        serializationInfo = _serializationInfo[memberName];
                        return true;
                    }
                }
            }

            serializationInfo = null;

            return false;
        }
        /// <summary>
        /// Reads the whole document into a name-to-value dictionary first, then constructs T and
        /// assigns setters, then passes unmapped elements to any archive metadata property.
        /// </summary>
        public override T Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
        {
            var reader = context.Reader;
            var bsonType = reader.GetCurrentBsonType();

            // A BSON null is read and yields default(T); any other non-document type means the
            // stored data does not match this map.
            if (bsonType != BsonType.Document)
            {
                if (bsonType != BsonType.Null)
                {
                    throw new MongoDbException($"Expected document but got type {bsonType} (Model missmatch?)");
                }

                reader.ReadNull();
                return default;
            }

            IBsonSerializer? originalSerializer = null;
            var data = new Dictionary<string, object?>();
            IArchiveMetadata? archiveMetadata = null;

            reader.ReadStartDocument();
            string name = null;

            // Dictionary.Add throws if the document repeats an element name.
            while ((bsonType = reader.ReadBsonType()) != BsonType.EndOfDocument)
            {
                name = reader.ReadName();
                
                // Mapped elements use the serializer registered for the property's declared type.
                // Other elements are read by their BSON type into generic values, such as
                // JsonObject for documents and JsonArray for arrays.
                if (_propertyMap.TryGetValue(name, out var prop))
                {
                    originalSerializer = BsonSerializer.LookupSerializer(prop.PropertyType);

                    data.Add(name, originalSerializer.Deserialize(context));

                    // Keeps the first element whose property is declared exactly as
                    // IArchiveMetadata, to receive the leftover elements below.
                    if (archiveMetadata == null && prop.PropertyType == typeof(IArchiveMetadata))
                    {
                        archiveMetadata = data[name] as IArchiveMetadata;
                    }
                }
                else
                {
                    data.Add(name, GetSerializer(bsonType).Deserialize(context));
                }

                // Handles a serializer that returned without consuming a BSON null and left the
                // reader on the value. Reading it here keeps the next ReadBsonType aligned.
                if (reader.State == BsonReaderState.Value && bsonType == BsonType.Null)
                {
                    reader.ReadNull();
                }
            }

            reader.ReadEndDocument();

            // Example: for a constructor (string name, int count = 5) and a document holding only
            // name "x", the arguments become ["x", 5].
            var parameters = new object?[_parameterProperties.Length];

            for (var i = 0; i < parameters.Length; i++)
            {
                if (data.TryGetValue(_parameterProperties[i], out var parameterValue))
                {
                    parameters[i] = parameterValue;
                }
                else
                {
                    // This indexer does not miss, because RebuildPropertyMap adds a default for
                    // every parameter on each of its branches.
                    parameters[i] = _defaultParameterValues[_parameterProperties[i]];
                }
            }
            
            // Grab the properties needed to set the deserialized values to.
            IDictionary<string, MethodInfo> setProperties = _setterProperties;

            T result;

            // If `_constructor` is the parameterless one, `_parameterProperties` is empty and all
            // values arrive through setters.
            try
            {
                // Pass the extracted data to the constructor.
                result = (T)_constructor.Invoke(parameters);
            }
            catch (Exception)
            {

                // With no parameterless constructor, the original exception is rethrown with its
                // stack intact.
                if (_emptyConstructor == null)
                {
                    throw;
                }
                
                // Create an object using the parameterless constructor.
                result = (T)_emptyConstructor.Invoke(Array.Empty<object>());

                // Switch the properties to set to the larger collection.
                // The constructor properties were not used.
                setProperties = _allSetterProperties;
            }

            // Set the properties.
            foreach (var methodInfo in setProperties)
            {
                // Only elements present in the document are assigned, so absent properties keep
                // whatever the constructor set. Non-public setters are included, since the maps
                // store GetSetMethod(true) results too.
                if (data.TryGetValue(methodInfo.Key, out var value))
                {
                    methodInfo.Value.Invoke(result, new[] { value });
                }
            }

            // Elements without a mapped property are copied as JSON nodes. Values read as
            // primitives, such as strings or ints, are wrapped with JsonValue.Create.
            if (archiveMetadata != null)
            {
                foreach (var entry in data)
                {
                    if(!_propertyMap.ContainsKey(entry.Key))
                    {
                        archiveMetadata.UnaccountedForProperties.Add(entry.Key, entry.Value as System.Text.Json.Nodes.JsonNode ?? System.Text.Json.Nodes.JsonValue.Create(entry.Value));
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Writes every mapped property under its map key, in sorted key order, through the
        /// serializer registered for its declared type. Null property values are passed on to that
        /// serializer, and get-only properties are written too.
        /// </summary>
        public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T value)
        {
            var writer = context.Writer;

            // A null T becomes a BSON null rather than an empty document, which Deserialize turns
            // back into default(T).
            if (value == null)
            {
                writer.WriteNull();

                return;
            }

            writer.WriteStartDocument();

            foreach (var item in _propertyMap)
            {
                writer.WriteName(item.Key);
                var v = item.Value.GetValue(value);

                var serializer = BsonSerializer.LookupSerializer(item.Value.PropertyType);

                serializer.Serialize(context, v);
            }

            writer.WriteEndDocument();
        }

        #region Serialization Methods
        /// <summary>
        /// Entry point that starts the recursion depth at zero.
        /// </summary>
        protected BsonDocument BuildValidationSchema(Type type)
        {
            return BuildValidationSchema(type, 0);
        }
        /// <summary>
        /// Checks run in order: Nullable&lt;&gt; is unwrapped first, so int? yields bsonType
        /// ["int","null"]. The resolver then maps the type, and branches are tested from primitives
        /// down to classes. BsonValue is tested before the class branch because BsonDocument is
        /// itself a class.
        /// </summary>
        protected virtual BsonDocument BuildValidationSchema(Type type, int recursion)
        {
            var IsNullable = false;
            var validationElements = new BsonDocument();

            //Is it nullable.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                IsNullable = true;

                //Get the actual type.
                type = type.GenericTypeArguments[0];
            }

            if (TypeResolver != null)
            {
                // Lets an abstraction be described through the concrete type the resolver returns.
                // A null result keeps the original type.
                type = TypeResolver(type) ?? type;
            }

            //String
            if (type == typeof(string))
            {
                // Strings and byte arrays always allow null, since they are reference types.
                BuildProperty(validationElements, BsonType.String, true, type);
            }
            //Char
            else if (type == typeof(char))
            {
                // A char is described as a 32-bit integer.
                BuildProperty(validationElements, BsonType.Int32, IsNullable, type);
            }
            //Boolean
            else if (type == typeof(bool))
            {
                BuildProperty(validationElements, BsonType.Boolean, IsNullable, type);
            }
            //Integer
            else if (type == typeof(byte) || type == typeof(sbyte) || type == typeof(int) || type == typeof(uint) || type == typeof(short) || type == typeof(ushort))
            {
                BuildProperty(validationElements, BsonType.Int32, IsNullable, type);
            }
            //Long
            else if (type == typeof(long) || type == typeof(ulong))
            {
                BuildProperty(validationElements, BsonType.Int64, IsNullable, type);
            }
            //Double
            else if (type == typeof(float) || type == typeof(double))
            {
                BuildProperty(validationElements, BsonType.Double, IsNullable, type);
            }
            //Enumeration
            else if (type.IsEnum)
            {
                BuildProperty(validationElements, BsonType.Int32, IsNullable, type);
            }
            //ObjectId
            else if (type == typeof(ObjectId))
            {
                BuildProperty(validationElements, BsonType.ObjectId, IsNullable, type);
            }
            //DateTime
            else if (type == typeof(DateTime))
            {
                BuildProperty(validationElements, BsonType.DateTime, IsNullable, type);
            }
            //TimeSpan
            else if (type == typeof(TimeSpan))
            {
                BuildProperty(validationElements, BsonType.String, IsNullable, type);
                // Accepts values such as "-1.02:03:04.5000000": optional sign, optional day count
                // and dot, hours 0–23, minutes, seconds and up to seven fractional digits.
                validationElements.Add("pattern", @"^(-)?(\d+\.)?([0-1]?\d|2[0-3]):([0-5]?\d):([0-5]?\d)(\.\d{1,7})?$");
            }
            //Regex
            else if (type == typeof(System.Text.RegularExpressions.Regex))
            {
                BuildProperty(validationElements, BsonType.RegularExpression, IsNullable, type);
            }
            //byte[]
            else if (type == typeof(byte[]))
            {
                BuildProperty(validationElements, BsonType.Binary, true, type);
            }
            //BsonValue
            else if (typeof(BsonValue).IsAssignableFrom(type))
            {
                // Replaces the document with only a description and no bsonType, so any stored
                // BSON type passes validation.
                validationElements = new BsonDocument
                {
                    { 
                        "description", $"{type.Name}|{BsonType.Undefined}|{type.GetPropertyClassType()}" 
                    }
                };
            }
            //Version
            else if (type == typeof(Version))
            {
                BuildProperty(validationElements, BsonType.String, true, type);
                validationElements.Add("pattern", @"^(\d+\.\d+)(\.\d+){0,2}$");
            }
            //IEnumerable
            else if (typeof(IEnumerable).IsAssignableFrom(type) && type.IsGenericType)
            {
                if(type.IsTypeADictionary())
                {
                    // Dictionaries are stored as objects with arbitrary keys, hence
                    // additionalProperties true and no properties list.
                    BuildProperty(validationElements, BsonType.Document, true, type);
                    validationElements.Add("additionalProperties", true);
                    // The description written by BuildProperty is removed before being re-added,
                    // because BsonDocument.Add rejects a second element with the same name.
                    validationElements.Remove("description");
                    validationElements.Add("description", $"IDictionary<{type.GenericTypeArguments[0].Name},{type.GenericTypeArguments[1].Name}>|{BsonType.Array}|{type.GetPropertyClassType()}");
                }
                else
                {
                    BuildProperty(validationElements, BsonType.Array, true, type);
                    validationElements.Add("additionalProperties", true);


                    // When a type map is registered for the element type, that map's cached schema
                    // is reused and its own property map is rebuilt. Otherwise the element schema
                    // is built inline one level deeper.
                    if (TypeMapResolver(type.GenericTypeArguments[0], out IMongoDbTypeMap tm))
                    {
                        validationElements.Add("items", tm.GetValidationSchema(type.GenericTypeArguments[0]));
                    }
                    else
                    {
                        validationElements.Add("items", BuildValidationSchema(type.GenericTypeArguments[0], recursion + 1));
                    }

                    validationElements.Remove("description");
                    validationElements.Add("description", $"IEnumerable<{type.GenericTypeArguments[0].Name}>|{BsonType.Array}|{type.GetPropertyClassType()}");
                }
            }
            //An actual class object
            else if (type.IsClass && !type.IsAbstract)
            {
                // Reached for concrete classes, including arrays other than byte[], which are not
                // generic types.
                BuildProperty(validationElements, BsonType.Document, true, type);
        
                if (recursion < MaxRecursion)
                {
                    var required = new BsonArray();
                    var elements = new BsonDocument();
                    
                    validationElements.Add("additionalProperties", true);

                    // Properties with either the Newtonsoft or the System.Text.Json JsonIgnore
                    // attribute are left out of the schema. The rest are keyed by their JSON
                    // names.
                    foreach (var p in type.GetPublicNonStaticProperties().Where(i => i.GetCustomAttribute<JsonIgnoreAttribute>() == null && i.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>() == null))
                    {
                        var key = p.GetJsonPropertyName();

                        // Any property whose type the IsNullable extension rejects is listed as
                        // required.
                        if (!p.PropertyType.IsNullable())
                        {
                            required.Add(key);
                        }

                        if (TypeMapResolver(p.PropertyType, out var tm))
                        {
                            elements.Add(key, tm.GetValidationSchema(p.PropertyType));
                        }
                        else
                        {
                            elements.Add(key, BuildValidationSchema(p.PropertyType, recursion + 1));
                        }
                    }

                    // Empty required and properties arrays are omitted rather than written empty.
                    if (required.Any())
                    {
                        validationElements.Add("required", required);
                    }

                    if (elements.Any())
                    {
                        validationElements.Add("properties", elements);
                    }                   
                }   
            }
            else
            {
                // Types matched by no branch, such as decimal, Guid, interfaces or abstract
                // classes the resolver leaves unchanged, get only a description with no enforced
                // bsonType.
                validationElements = new BsonDocument
                {
                    {
                        "description", $"{type.Name}|{BsonType.Undefined}|{type.GetPropertyClassType()}"
                    }
                };
            }

            return validationElements;
        }
        /// <summary>
        /// Example: (Int32, true, int) adds bsonType ["int","null"] and a description of the form
        /// "Int32|Int32|…", whose third part comes from GetPropertyClassType.
        /// </summary>
        protected void BuildProperty(BsonDocument bsonElements, BsonType bsonType, bool isNullable, Type type)
        {
            var bsonTypes = new BsonArray
            {
                BsonTypeToMongoDbTypeString(bsonType)
            };

            if (isNullable)
            {
                bsonTypes.Add("null");
            }

            bsonElements.Add("bsonType", bsonTypes);
            bsonElements.Add("description", $"{type.Name}|{bsonType}|{type.GetPropertyClassType()}");
        }
        /// <summary>
        /// Translates a BsonType to the alias that `$jsonSchema` bsonType accepts. Types without an
        /// alias here become "undefined".
        /// </summary>
        protected string BsonTypeToMongoDbTypeString(BsonType bsonType)
        {
            return bsonType switch
            {
                BsonType.Double => "double",
                BsonType.String => "string",
                BsonType.Document => "object",
                BsonType.Array => "array",
                BsonType.Binary => "binData",
                BsonType.ObjectId => "objectId",
                BsonType.Boolean => "bool",
                BsonType.DateTime => "date",
                BsonType.Null => "null",
                BsonType.RegularExpression => "regex",
                BsonType.JavaScript => "javascript",
                BsonType.Symbol => "symbol",
                BsonType.Int32 => "int",
                BsonType.Timestamp => "timestamp",
                BsonType.Int64 => "long",
                BsonType.Decimal128 => "decimal",
                BsonType.MinKey => "minKey",
                BsonType.MaxKey => "maxKey",
                _ => "undefined",
            };
        }
        /// <summary>
        /// Picks the serializer for elements that have no mapped property, using only the element's
        /// BSON type. A BSON null goes to the string serializer and a timestamp to the TimeSpan
        /// serializer.
        /// </summary>
        protected IBsonSerializer GetSerializer(BsonType bsonType)
        {
            return bsonType switch
            {
                BsonType.Double => BsonSerializer.LookupSerializer(typeof(double)),
                BsonType.String => BsonSerializer.LookupSerializer(typeof(string)),
                BsonType.Document => BsonSerializer.LookupSerializer(typeof(System.Text.Json.Nodes.JsonObject)),
                BsonType.Array => BsonSerializer.LookupSerializer(typeof(System.Text.Json.Nodes.JsonArray)),
                BsonType.Binary => BsonSerializer.LookupSerializer(typeof(byte[])),
                BsonType.ObjectId => BsonSerializer.LookupSerializer(typeof(ObjectId)),
                BsonType.Boolean => BsonSerializer.LookupSerializer(typeof(bool)),
                BsonType.DateTime => BsonSerializer.LookupSerializer(typeof(DateTime)),
                BsonType.Null => BsonSerializer.LookupSerializer(typeof(string)),
                BsonType.RegularExpression => BsonSerializer.LookupSerializer(typeof(System.Text.RegularExpressions.Regex)),
                BsonType.JavaScript => BsonSerializer.LookupSerializer(typeof(BsonJavaScript)),
                BsonType.Symbol => BsonSerializer.LookupSerializer(typeof(BsonSymbol)),
                BsonType.Int32 => BsonSerializer.LookupSerializer(typeof(int)),
                BsonType.Timestamp => BsonSerializer.LookupSerializer(typeof(TimeSpan)),
                BsonType.Int64 => BsonSerializer.LookupSerializer(typeof(long)),
                BsonType.Decimal128 => BsonSerializer.LookupSerializer(typeof(decimal)),
                BsonType.MinKey => BsonSerializer.LookupSerializer(typeof(BsonMinKey)),
                BsonType.MaxKey => BsonSerializer.LookupSerializer(typeof(BsonMaxKey)),
                _ => BsonSerializer.LookupSerializer(typeof(BsonUndefined)),
            };
        }

        /// <summary>
        /// Rebuilds every map Deserialize and Serialize rely on, then chooses the constructor and
        /// aligns its parameters. It returns the given schema unchanged.
        /// </summary>
        protected BsonDocument RebuildPropertyMap(BsonDocument validationSchema)
        {
            // Clear out collections that will be rebuilt.
            _propertyMap.Clear();

            // A schema that lists no properties rebuilds the map from the type alone.
            var properties = validationSchema.GetPropertiesFromValidationSchema() ?? new BsonDocument();

            // Properties, setters and constructors all come from the resolved type, so an abstract
            // T is built through its concrete type.
            var realType = TypeResolver?.Invoke(Type) ?? Type;

            _setterProperties.Clear();
            _allSetterProperties.Clear();

            // Schema properties come first, keyed by the schema's element names. Names with no
            // matching property are skipped, so those elements later deserialize as unmapped
            // extras.
            foreach (var element in properties)
            {
                var prop = realType.GetPropertyByJsonName(element.Name);

                if (prop == null)
                {
                    // Can this only happen if type structure has changed.
                    continue;
                }

                _propertyMap.TryAdd(element.Name, prop);

                // Falls back to a non-public setter when there is no public one.
                var setProp = prop.GetSetMethod() ?? prop.GetSetMethod(true);

                if (setProp != null)
                {
                    _setterProperties.Add(element.Name, setProp);
                    _allSetterProperties.Add(element.Name, setProp);
                }
            }

            // A second pass adds type properties the schema did not mention, such as properties
            // added after the schema was stored. Keys already mapped from the schema are not
            // overwritten.
            var publicNonStaticProperties = realType.GetPublicNonStaticProperties().Where(i => !i.GetIsJsonIgnored()).ToList();

            foreach (var prop in publicNonStaticProperties)
            {
                var key = prop.GetJsonPropertyName();

                if (!_propertyMap.ContainsKey(key))
                {
                    _propertyMap.TryAdd(key, prop);

                    if (!_setterProperties.ContainsKey(key))
                    {
                        var setProp = prop.GetSetMethod() ?? prop.GetSetMethod(true);

                        if (setProp != null)
                        {
                            _setterProperties.Add(key, setProp);
                            _allSetterProperties.Add(key, setProp);
                        }
                    }
                }
            }

            // Non-public instance constructors are included, so protected or private constructors
            // can be chosen.
            var constructors = realType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

            // Find constructor with Json Contructor attribute.
            _constructor = constructors.FirstOrDefault(i => i.CustomAttributes.Any(j => j.AttributeType == typeof(JsonConstructorAttribute)));
            
            if (_constructor == null)
            {
                _constructor = constructors.FirstOrDefault(i => i.CustomAttributes.Any(j => j.AttributeType == typeof(System.Text.Json.Serialization.JsonConstructorAttribute)));
            }
            

            // Try to get the empty constructor
            _emptyConstructor = realType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);


            if(_constructor == null)
            {
                _constructor = _emptyConstructor;
            }

            if (_constructor == null)
            {
                // Covers a type with exactly two constructors where one is a copy constructor
                // taking the type itself. For Person(Person) and Person(string name, int age), the
                // second is chosen.
                if (constructors.Length == 2)
                {
                    if (constructors.Any(i => i.GetParameters().Length == 1 && i.GetParameters()[0].ParameterType == realType))
                    {
                        _constructor = constructors.FirstOrDefault(i => i.GetParameters().Length != 1 || i.GetParameters()[0].ParameterType != realType);
                    }
                }
            }

            if (_constructor == null)
            {
                throw new ApplicationException("Type " + realType.FullName + " does not contain a JsonConstructor or parameterless constructor.");
            }

            // Align the constructor parameters to
            // their matching properties.
            var parameterProps = new List<string>();

            _defaultParameterValues.Clear();

            foreach (var parameter in _constructor.GetParameters())
            {
                // A parameter is matched to a property case-insensitively, first by CLR name and
                // then by JSON name, so parameter "age" binds to property "Age".
                var parameterProp = realType.GetPublicNonStaticProperties().FirstOrDefault(i => string.Equals(i.Name, parameter.GetJsonPropertyName(), StringComparison.OrdinalIgnoreCase));

                if (parameterProp == null)
                {
                    parameterProp = realType.GetPublicNonStaticProperties().FirstOrDefault(i => string.Equals(i.GetJsonPropertyName(), parameter.GetJsonPropertyName(), StringComparison.OrdinalIgnoreCase));
                }

                if (parameterProp == null)
                {
                    throw new ApplicationException($"Type {realType.FullName} constructor parameter {parameter.Name} does not have a matching property.");
                }

                parameterProps.Add(parameterProp.GetJsonPropertyName());
                // The property is set through the constructor, so it is dropped from the
                // post-construction setters but kept in `_allSetterProperties` for the fallback
                // path.
                _setterProperties.Remove(parameterProp.GetJsonPropertyName());

                // Default chosen in this order: the declared default value, then null for nullable
                // types, then default(T) for value types, then null for reference types.
                if (parameter.HasDefaultValue)
                {
                    _defaultParameterValues.Add(parameterProp.GetJsonPropertyName(), parameter.DefaultValue);
                }
                else if (parameter.ParameterType.IsNullable())
                {
                    _defaultParameterValues.Add(parameterProp.GetJsonPropertyName(), null);
                }
                else if (parameter.ParameterType.IsValueType)
                {
                    _defaultParameterValues.Add(parameterProp.GetJsonPropertyName(), Activator.CreateInstance(parameter.ParameterType));
                }
                else
                {
                    _defaultParameterValues.Add(parameterProp.GetJsonPropertyName(), null);
                }
            }

            _parameterProperties = parameterProps.ToArray();

            return validationSchema;
        }
        #endregion
        #endregion
    }
}
