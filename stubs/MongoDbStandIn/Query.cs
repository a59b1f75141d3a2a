// Stands in for a MongoDB server's query engine: the filter matcher, aggregation expressions and stages,
// projections and update operators, over MongoDB.Bson documents, with BSON type order.
using System.Text.RegularExpressions;
using MongoDB.Bson;

namespace Weltetor.Wildcat.Stubs.MongoDbStandIn;

/// <summary>
/// An error the server answers with its code (e.g. 2 BadValue, 11000 DuplicateKey, 112 WriteConflict).
/// </summary>
public class MongoStandInException(int code, string codeName, string message) : Exception(message)
{
    public int Code { get; } = code;
    public string CodeName { get; } = codeName;
}

public static class Bson
{
    private static int Rank(BsonValue v) => v == null ? 0 : v.BsonType switch
    {
        BsonType.MinKey => -1,
        BsonType.Undefined or BsonType.Null => 1,
        BsonType.Int32 or BsonType.Int64 or BsonType.Double or BsonType.Decimal128 => 2,
        BsonType.Symbol or BsonType.String => 3,
        BsonType.Document => 4,
        BsonType.Array => 5,
        BsonType.Binary => 6,
        BsonType.ObjectId => 7,
        BsonType.Boolean => 8,
        BsonType.DateTime => 9,
        BsonType.Timestamp => 10,
        BsonType.RegularExpression => 11,
        BsonType.MaxKey => 100,
        _ => 50,
    };

    public static bool SameClass(BsonValue a, BsonValue b) => Rank(a) == Rank(b);

    /// <summary>Compares two values in BSON type order (C# null is a missing value, lowest).</summary>
    public static int Compare(BsonValue a, BsonValue b)
    {
        var r = Rank(a).CompareTo(Rank(b));
        if (r != 0 || a == null || b == null)
        {
            return r;
        }

        switch (Rank(a))
        {
            case 2:
                // A mix with a double is compared as two doubles, so a long of 2^53 + 1 ties with
                // the double 2^53 here, while MongoDB compares numbers of any type by exact value.
                if (a.BsonType == BsonType.Double || b.BsonType == BsonType.Double)
                {
                    return a.ToDouble().CompareTo(b.ToDouble());
                }

                return a.ToDecimal().CompareTo(b.ToDecimal());
            case 3: return string.CompareOrdinal(a.ToString(), b.ToString());
            // Field pairs are compared by value (type rank included) before name, so {a: 2} sorts
            // after {b: 1}. MongoDB compares type, then field name, then value, and sorts {a: 2}
            // first.
            case 4:
            {
                var x = a.AsBsonDocument;
                var y = b.AsBsonDocument;
                for (var i = 0; i < Math.Min(x.ElementCount, y.ElementCount); i++)
                {
                    var c = Compare(x.GetElement(i).Value, y.GetElement(i).Value);
                    if (c == 0)
                    {
                        c = string.CompareOrdinal(x.GetElement(i).Name, y.GetElement(i).Name);
                    }

                    if (c != 0)
                    {
                        return c;
                    }
                }

                return x.ElementCount.CompareTo(y.ElementCount);
            }
            case 5:
            {
                var x = a.AsBsonArray;
                var y = b.AsBsonArray;
                for (var i = 0; i < Math.Min(x.Count, y.Count); i++)
                {
                    var c = Compare(x[i], y[i]);
                    if (c != 0)
                    {
                        return c;
                    }
                }

                return x.Count.CompareTo(y.Count);
            }
            case 6:
            {
                var x = a.AsBsonBinaryData;
                var y = b.AsBsonBinaryData;
                var c = x.Bytes.Length.CompareTo(y.Bytes.Length);
                if (c == 0)
                {
                    c = x.SubType.CompareTo(y.SubType);
                }

                return c != 0 ? c : ((ReadOnlySpan<byte>)x.Bytes).SequenceCompareTo(y.Bytes);
            }
            case 7: return a.AsObjectId.CompareTo(b.AsObjectId);
            case 8: return a.AsBoolean.CompareTo(b.AsBoolean);
            case 9: return a.AsBsonDateTime.MillisecondsSinceEpoch.CompareTo(b.AsBsonDateTime.MillisecondsSinceEpoch);
            case 10: return a.AsBsonTimestamp.Value.CompareTo(b.AsBsonTimestamp.Value);
            default: return string.CompareOrdinal(a.ToString(), b.ToString());
        }
    }

    public static bool Equal(BsonValue a, BsonValue b) => Compare(a, b) == 0;

    public static bool IsTrue(BsonValue v) => v != null && !v.IsBsonNull && !v.IsBsonUndefined && !(v.IsBoolean && !v.AsBoolean) && !(v.IsNumeric && v.ToDouble() == 0);

    /// <summary>A key for a value (for _id and set membership): its canonical JSON.</summary>
    public static string Key(BsonValue v) => v == null ? "<missing>" : v.IsNumeric ? v.ToDouble().ToString("R") : new BsonDocument("k", v).ToJson();

    /// <summary>The values a dotted path reaches, descending into arrays of documents; a C# null stands for a missing value.</summary>
    public static List<BsonValue> Resolve(BsonValue value, string path)
    {
        var result = new List<BsonValue>();
        Resolve(value, path.Split('.'), 0, result);
        return result;
    }

    private static void Resolve(BsonValue value, string[] parts, int i, List<BsonValue> result)
    {
        if (i == parts.Length)
        {
            result.Add(value);
            return;
        }

        if (value is BsonDocument document)
        {
            Resolve(document.TryGetValue(parts[i], out var v) ? v : null, parts, i + 1, result);
        }
        else if (value is BsonArray array)
        {
            if (int.TryParse(parts[i], out var index))
            {
                Resolve(index < array.Count ? array[index] : null, parts, i + 1, result);
            }

            foreach (var item in array.Where(j => j is BsonDocument))
            {
                Resolve(item, parts, i, result);
            }
        }
        else
        {
            result.Add(null);
        }
    }

    public static void Set(BsonDocument document, string path, BsonValue value)
    {
        var parts = path.Split('.');
        BsonValue current = document;
        for (var i = 0; i < parts.Length; i++)
        {
            var last = i == parts.Length - 1;
            if (current is BsonArray array && int.TryParse(parts[i], out var index))
            {
                while (array.Count <= index)
                {
                    array.Add(BsonNull.Value);
                }

                if (last)
                {
                    array[index] = value;
                }
                else
                {
                    if (array[index] is not BsonDocument and not BsonArray)
                    {
                        array[index] = new BsonDocument();
                    }

                    current = array[index];
                }
            }
            else if (current is BsonDocument doc)
            {
                if (last)
                {
                    doc[parts[i]] = value;
                }
                else
                {
                    // A scalar in the way is replaced by an empty document, as the array branch
                    // above does for items, so setting a.b on {a: 5} gives {a: {b: ...}}. MongoDB
                    // fails there with error 28 PathNotViable.
                    if (!doc.TryGetValue(parts[i], out var next) || next is not BsonDocument and not BsonArray)
                    {
                        doc[parts[i]] = next = new BsonDocument();
                    }

                    current = next;
                }
            }
            else
            {
                throw new MongoStandInException(28, "PathNotViable", $"Cannot create field '{parts[i]}' in element {current}");
            }
        }
    }

    public static bool Remove(BsonDocument document, string path)
    {
        var parts = path.Split('.');
        BsonValue current = document;
        for (var i = 0; i < parts.Length - 1 && current != null; i++)
        {
            current = current is BsonDocument doc ? (doc.TryGetValue(parts[i], out var v) ? v : null)
                : current is BsonArray array && int.TryParse(parts[i], out var index) && index < array.Count ? array[index] : null;
        }

        if (current is BsonDocument parent && parent.Contains(parts[^1]))
        {
            parent.Remove(parts[^1]);
            return true;
        }

        if (current is BsonArray arr && int.TryParse(parts[^1], out var idx) && idx < arr.Count)
        {
            arr[idx] = BsonNull.Value;
            return true;
        }

        return false;
    }
}

/// <summary>Query filters as find, update, delete, count and $match apply them.</summary>
public static class Matcher
{
    public static bool Matches(BsonDocument document, BsonDocument filter, Dictionary<string, BsonValue> variables = null)
    {
        foreach (var element in filter)
        {
            // Any other name is resolved as a field path, even if it starts with $. So operators
            // MongoDB handles here, such as $where or $text, and unknown ones, which MongoDB
            // rejects, raise no error.
            var ok = element.Name switch
            {
                "$and" => element.Value.AsBsonArray.All(i => Matches(document, i.AsBsonDocument, variables)),
                "$or" => element.Value.AsBsonArray.Any(i => Matches(document, i.AsBsonDocument, variables)),
                "$nor" => !element.Value.AsBsonArray.Any(i => Matches(document, i.AsBsonDocument, variables)),
                "$expr" => Bson.IsTrue(Expressions.Evaluate(element.Value, document, variables)),
                "$comment" => true,
                _ => MatchField(Bson.Resolve(document, element.Name), element.Value),
            };
            if (!ok)
            {
                return false;
            }
        }

        return true;
    }

    private static bool IsOperatorDocument(BsonValue value) => value is BsonDocument d && d.ElementCount > 0 && d.GetElement(0).Name.StartsWith('$');

    public static bool MatchField(List<BsonValue> values, BsonValue condition)
    {
        if (!IsOperatorDocument(condition))
        {
            return Op(values, "$eq", condition, null);
        }

        var conditions = condition.AsBsonDocument;
        return conditions.All(i => i.Name == "$options" || Op(values, i.Name, i.Value, conditions));
    }

    /// <summary>The values a condition is tried on: each value and, for arrays, each item.</summary>
    private static IEnumerable<BsonValue> Candidates(List<BsonValue> values)
    {
        foreach (var value in values.Where(i => i != null))
        {
            yield return value;
            if (value is BsonArray array)
            {
                foreach (var item in array)
                {
                    yield return item;
                }
            }
        }
    }

    private static bool EqualsOne(List<BsonValue> values, BsonValue target)
    {
        if (target.IsBsonNull)
        {
            return values.Count == 0 || values.Any(i => i == null) || Candidates(values).Any(i => i.IsBsonNull);
        }

        if (target is BsonRegularExpression regex)
        {
            return Candidates(values).Any(i => i.IsString && ToRegex(regex.Pattern, regex.Options).IsMatch(i.AsString));
        }

        return Candidates(values).Any(i => Bson.Equal(i, target));
    }

    /// <summary>
    /// Only the i, m and s flags are read, so x and any other flag are ignored. The pattern also
    /// runs on .NET's regex engine, whereas MongoDB honors x and uses PCRE syntax.
    /// </summary>
    private static Regex ToRegex(string pattern, string options)
    {
        var regexOptions = RegexOptions.None;
        if (options?.Contains('i') == true)
        {
            regexOptions |= RegexOptions.IgnoreCase;
        }

        if (options?.Contains('m') == true)
        {
            regexOptions |= RegexOptions.Multiline;
        }

        if (options?.Contains('s') == true)
        {
            regexOptions |= RegexOptions.Singleline;
        }

        return new Regex(pattern, regexOptions);
    }

    private static bool Op(List<BsonValue> values, string op, BsonValue argument, BsonDocument all)
    {
        switch (op)
        {
            case "$eq": return EqualsOne(values, argument);
            case "$ne": return !EqualsOne(values, argument);
            case "$gt": return Candidates(values).Any(i => Bson.SameClass(i, argument) && Bson.Compare(i, argument) > 0);
            case "$gte": return Candidates(values).Any(i => Bson.SameClass(i, argument) && Bson.Compare(i, argument) >= 0);
            case "$lt": return Candidates(values).Any(i => Bson.SameClass(i, argument) && Bson.Compare(i, argument) < 0);
            case "$lte": return Candidates(values).Any(i => Bson.SameClass(i, argument) && Bson.Compare(i, argument) <= 0);
            case "$in": return argument.AsBsonArray.Any(i => EqualsOne(values, i));
            case "$nin": return !argument.AsBsonArray.Any(i => EqualsOne(values, i));
            // An empty $all list matches every document here, whereas MongoDB's $all: [] matches
            // none.
            case "$all": return argument.AsBsonArray.All(i => EqualsOne(values, i));
            case "$exists": return values.Any(i => i != null) == Bson.IsTrue(argument);
            case "$not": return !MatchField(values, argument is BsonRegularExpression ? new BsonDocument("$eq", argument) : argument);
            case "$size": return values.Any(i => i is BsonArray a && a.Count == argument.ToInt32());
            case "$regex":
            {
                var pattern = argument is BsonRegularExpression r ? r.Pattern : argument.AsString;
                var options = all != null && all.TryGetValue("$options", out var o) ? o.AsString : (argument as BsonRegularExpression)?.Options;
                return Candidates(values).Any(i => i.IsString && ToRegex(pattern, options).IsMatch(i.AsString));
            }
            case "$elemMatch":
            {
                var condition = argument.AsBsonDocument;
                return values.OfType<BsonArray>().SelectMany(i => i).Any(item => IsOperatorDocument(condition)
                    ? MatchField([item], condition)
                    : item is BsonDocument d && Matches(d, condition));
            }
            case "$type":
            {
                var names = argument is BsonArray types ? types.Select(i => i.ToString()).ToList() : [argument.ToString()];
                return Candidates(values).Any(i => names.Any(n => string.Equals(n, TypeName(i), StringComparison.OrdinalIgnoreCase) ||
                    (n == "number" && i.IsNumeric) || (int.TryParse(n, out var code) && code == (int)i.BsonType)));
            }
            default:
                throw new MongoStandInException(2, "BadValue", $"unknown operator: {op}");
        }
    }

    private static string TypeName(BsonValue value) => value.BsonType switch
    {
        BsonType.Int32 => "int",
        BsonType.Int64 => "long",
        BsonType.Decimal128 => "decimal",
        BsonType.Boolean => "bool",
        BsonType.DateTime => "date",
        BsonType.Binary => "binData",
        BsonType.ObjectId => "objectId",
        BsonType.RegularExpression => "regex",
        _ => value.BsonType.ToString(),
    };
}

/// <summary>Aggregation expressions as $project, $addFields, $group and $expr evaluate them. A C# null is a missing value.</summary>
public static class Expressions
{
    public static BsonValue Evaluate(BsonValue expression, BsonDocument current, Dictionary<string, BsonValue> variables)
    {
        switch (expression)
        {
            case BsonString s when s.Value.StartsWith("$$"):
            {
                var parts = s.Value[2..].Split('.', 2);
                // System variables other than ROOT and CURRENT, such as $$NOW and $$REMOVE, are
                // not built in. They throw the undefined-variable error unless passed in
                // variables, unlike MongoDB, where they are predefined.
                var root = parts[0] is "ROOT" or "CURRENT" ? current : variables != null && variables.TryGetValue(parts[0], out var v) ? v
                    : throw new MongoStandInException(17276, "Location17276", $"Use of undefined variable: {parts[0]}");
                return parts.Length == 1 ? root : Path(root, parts[1].Split('.'), 0);
            }
            case BsonString s when s.Value.StartsWith('$'):
                return Path(current, s.Value[1..].Split('.'), 0);
            case BsonArray array:
                return new BsonArray(array.Select(i => Evaluate(i, current, variables) ?? BsonNull.Value));
            case BsonDocument document when document.ElementCount == 1 && document.GetElement(0).Name.StartsWith('$'):
                return Operator(document.GetElement(0).Name, document.GetElement(0).Value, current, variables);
            case BsonDocument document:
            {
                var result = new BsonDocument();
                foreach (var element in document)
                {
                    var value = Evaluate(element.Value, current, variables);
                    if (value != null)
                    {
                        result[element.Name] = value;
                    }
                }

                return result;
            }
            default:
                return expression;
        }
    }

    /// <summary>A field path in an expression: through arrays it yields the array of the items' values.</summary>
    private static BsonValue Path(BsonValue value, string[] parts, int i)
    {
        if (i == parts.Length)
        {
            return value;
        }

        return value switch
        {
            BsonDocument document => document.TryGetValue(parts[i], out var v) ? Path(v, parts, i + 1) : null,
            BsonArray array => new BsonArray(array.Where(j => j is BsonDocument or BsonArray).Select(j => Path(j, parts, i)).Where(j => j != null)),
            _ => null,
        };
    }

    private static BsonValue[] Args(BsonValue argument, BsonDocument current, Dictionary<string, BsonValue> variables)
        => argument is BsonArray array ? array.Select(i => Evaluate(i, current, variables)).ToArray() : [Evaluate(argument, current, variables)];

    private static Dictionary<string, BsonValue> With(Dictionary<string, BsonValue> variables, params (string Name, BsonValue Value)[] values)
    {
        var result = variables == null ? new Dictionary<string, BsonValue>() : new Dictionary<string, BsonValue>(variables);
        foreach (var (name, value) in values)
        {
            result[name] = value;
        }

        return result;
    }

    private static BsonArray ArrayOrNull(BsonValue value) => value is BsonArray array ? array : null;

    private static BsonValue Operator(string name, BsonValue argument, BsonDocument current, Dictionary<string, BsonValue> variables)
    {
        switch (name)
        {
            case "$literal": return argument;
            case "$eq": case "$ne": case "$gt": case "$gte": case "$lt": case "$lte": case "$cmp":
            {
                var a = Args(argument, current, variables);
                var c = Bson.Compare(a[0], a[1]);
                return name switch
                {
                    "$eq" => c == 0,
                    "$ne" => c != 0,
                    "$gt" => c > 0,
                    "$gte" => c >= 0,
                    "$lt" => c < 0,
                    "$lte" => c <= 0,
                    _ => Math.Sign(c),
                };
            }
            case "$and": return Args(argument, current, variables).All(Bson.IsTrue);
            case "$or": return Args(argument, current, variables).Any(Bson.IsTrue);
            case "$not": return !Bson.IsTrue(Args(argument, current, variables)[0]);
            case "$in":
            {
                var a = Args(argument, current, variables);
                return ArrayOrNull(a[1])?.Any(i => Bson.Equal(i, a[0] ?? BsonNull.Value))
                    ?? throw new MongoStandInException(40081, "Location40081", "$in requires an array as a second argument");
            }
            case "$ifNull": return Args(argument, current, variables).FirstOrDefault(i => i != null && !i.IsBsonNull) ?? BsonNull.Value;
            case "$cond":
            {
                var a = argument is BsonDocument d ? new[] { d["if"], d["then"], d["else"] } : argument.AsBsonArray.ToArray();
                return Evaluate(Bson.IsTrue(Evaluate(a[0], current, variables)) ? a[1] : a[2], current, variables);
            }
            case "$size": return ArrayOrNull(Args(argument, current, variables)[0])?.Count ?? throw new MongoStandInException(17124, "Location17124", "The argument to $size must be an array");
            case "$arrayElemAt":
            {
                var a = Args(argument, current, variables);
                var array = ArrayOrNull(a[0]);
                if (array == null)
                {
                    return BsonNull.Value;
                }

                var index = a[1].ToInt32();
                index = index < 0 ? array.Count + index : index;
                return index >= 0 && index < array.Count ? array[index] : null;
            }
            case "$first": case "$last":
            {
                var array = ArrayOrNull(Args(argument, current, variables)[0]);
                return array == null || array.Count == 0 ? null : name == "$first" ? array[0] : array[^1];
            }
            case "$concatArrays":
            {
                var arrays = Args(argument, current, variables);
                return arrays.Any(i => i is not BsonArray) ? BsonNull.Value : new BsonArray(arrays.SelectMany(i => i.AsBsonArray));
            }
            case "$setUnion":
            {
                var arrays = Args(argument, current, variables);
                if (arrays.Any(i => i is not BsonArray))
                {
                    return BsonNull.Value;
                }

                var result = new BsonArray();
                foreach (var item in arrays.SelectMany(i => i.AsBsonArray).Where(item => !result.Any(r => Bson.Equal(r, item))))
                {
                    result.Add(item);
                }

                return result;
            }
            case "$anyElementTrue": return (ArrayOrNull(Args(argument, current, variables)[0]) ?? throw new MongoStandInException(17041, "Location17041", "$anyElementTrue's argument must be an array")).Any(Bson.IsTrue);
            case "$allElementsTrue": return (ArrayOrNull(Args(argument, current, variables)[0]) ?? throw new MongoStandInException(17040, "Location17040", "$allElementsTrue's argument must be an array")).All(Bson.IsTrue);
            case "$map":
            {
                var spec = argument.AsBsonDocument;
                var input = ArrayOrNull(Evaluate(spec["input"], current, variables));
                var variable = spec.GetValue("as", "this").AsString;
                return input == null ? BsonNull.Value : new BsonArray(input.Select(i => Evaluate(spec["in"], current, With(variables, (variable, i))) ?? BsonNull.Value));
            }
            case "$filter":
            {
                var spec = argument.AsBsonDocument;
                var input = ArrayOrNull(Evaluate(spec["input"], current, variables));
                var variable = spec.GetValue("as", "this").AsString;
                return input == null ? BsonNull.Value : new BsonArray(input.Where(i => Bson.IsTrue(Evaluate(spec["cond"], current, With(variables, (variable, i))))));
            }
            case "$reduce":
            {
                var spec = argument.AsBsonDocument;
                var input = ArrayOrNull(Evaluate(spec["input"], current, variables));
                if (input == null)
                {
                    return BsonNull.Value;
                }

                var value = Evaluate(spec["initialValue"], current, variables);
                foreach (var item in input)
                {
                    value = Evaluate(spec["in"], current, With(variables, ("value", value), ("this", item)));
                }

                return value;
            }
            case "$sum": case "$max": case "$min": case "$avg":
            {
                var a = Args(argument, current, variables);
                // Only numeric items are kept, so {$max: ["$a", "$b"]} over two strings gives null
                // here. MongoDB's $max and $min compare values of any type in BSON order and skip
                // only null and missing.
                var items = (a.Length == 1 && a[0] is BsonArray array ? array.ToArray() : a).Where(i => i != null && i.IsNumeric).ToList();
                return Accumulate(name, items);
            }
            // No argument is checked for null, missing or a date before Add. MongoDB's $add
            // returns null for a null or missing argument and adds numbers to a date as
            // milliseconds.
            case "$add": return Args(argument, current, variables).Aggregate((BsonValue)0, (x, y) => Add(x, y));
            case "$toString": return Args(argument, current, variables)[0] is { } v && !v.IsBsonNull ? (BsonValue)v.ToString() : BsonNull.Value;
            // A missing argument adds nothing, and other values are appended as their ToString
            // text. MongoDB's $concat returns null for a null or missing argument and fails on a
            // non-string.
            case "$concat": return string.Concat(Args(argument, current, variables).Select(i => i?.ToString()));
            default:
                throw new MongoStandInException(168, "InvalidPipelineOperator", $"Unrecognized expression '{name}'");
        }
    }

    public static BsonValue Add(BsonValue x, BsonValue y)
    {
        if (x.BsonType == BsonType.Double || y.BsonType == BsonType.Double)
        {
            return x.ToDouble() + y.ToDouble();
        }

        if (x.BsonType == BsonType.Decimal128 || y.BsonType == BsonType.Decimal128)
        {
            return new BsonDecimal128(x.ToDecimal() + y.ToDecimal());
        }

        // The long sum wraps on overflow, so long.MaxValue + 1 becomes long.MinValue. MongoDB's
        // $add turns an overflowing long sum into a double.
        var sum = x.ToInt64() + y.ToInt64();
        return x.BsonType == BsonType.Int64 || y.BsonType == BsonType.Int64 || sum is > int.MaxValue or < int.MinValue ? sum : (int)sum;
    }

    /// <summary>
    /// Every name other than $sum, $max and $min averages the numeric items. So a $group
    /// accumulator such as $stdDevPop or $mergeObjects yields a mean here instead of MongoDB's
    /// result.
    /// </summary>
    public static BsonValue Accumulate(string name, List<BsonValue> items) => name switch
    {
        "$sum" => items.Where(i => i.IsNumeric).Aggregate((BsonValue)0, Add),
        "$max" => items.Count == 0 ? BsonNull.Value : items.Aggregate((x, y) => Bson.Compare(x, y) >= 0 ? x : y),
        "$min" => items.Count == 0 ? BsonNull.Value : items.Aggregate((x, y) => Bson.Compare(x, y) <= 0 ? x : y),
        _ => items.Count(i => i.IsNumeric) == 0 ? BsonNull.Value : items.Where(i => i.IsNumeric).Average(i => i.ToDouble()),
    };
}

/// <summary>Projections ($project and find's projection), update operators and the aggregation stages.</summary>
public static class Pipeline
{
    public static BsonDocument Project(BsonDocument document, BsonDocument spec, Dictionary<string, BsonValue> variables = null)
    {
        static bool IsFlag(BsonValue v) => v.IsBoolean || v.IsNumeric;
        // A spec with any falsy flag besides _id is treated as an exclusion, and its truthy fields
        // are ignored, so {a: 1, b: 0} just removes b. MongoDB rejects mixing inclusion and
        // exclusion.
        var exclusion = spec.Any(i => i.Name != "_id" && IsFlag(i.Value) && !Bson.IsTrue(i.Value)) || (spec.ElementCount == 1 && spec.Contains("_id") && IsFlag(spec["_id"]) && !Bson.IsTrue(spec["_id"]));
        if (exclusion)
        {
            var result = (BsonDocument)document.DeepClone();
            foreach (var element in spec.Where(i => !Bson.IsTrue(i.Value)))
            {
                Bson.Remove(result, element.Name);
            }

            return result;
        }

        var projected = new BsonDocument();
        if (!spec.Contains("_id") && document.TryGetValue("_id", out var id))
        {
            projected["_id"] = id;
        }

        foreach (var element in spec)
        {
            if (IsFlag(element.Value))
            {
                if (Bson.IsTrue(element.Value))
                {
                    Include(document, projected, element.Name.Split('.'), 0);
                }
            }
            else if (element.Value is BsonDocument nested && nested.ElementCount > 0 && !nested.GetElement(0).Name.StartsWith('$') && nested.All(i => IsFlag(i.Value)))
            {
                if (document.TryGetValue(element.Name, out var sub) && sub is BsonDocument subDocument)
                {
                    projected[element.Name] = Project(subDocument, nested, variables);
                }
            }
            else
            {
                var value = Expressions.Evaluate(element.Value, document, variables);
                if (value != null)
                {
                    Bson.Set(projected, element.Name, value);
                }
            }
        }

        return projected;
    }

    private static void Include(BsonDocument source, BsonDocument target, string[] parts, int i)
    {
        if (!source.TryGetValue(parts[i], out var value))
        {
            return;
        }

        if (i == parts.Length - 1)
        {
            target[parts[i]] = value;
        }
        else if (value is BsonDocument sub)
        {
            var existing = target.TryGetValue(parts[i], out var e) && e is BsonDocument d ? d : new BsonDocument();
            Include(sub, existing, parts, i + 1);
            target[parts[i]] = existing;
        }
        else if (value is BsonArray array)
        {
            target[parts[i]] = new BsonArray(array.OfType<BsonDocument>().Select(item =>
            {
                var t = new BsonDocument();
                Include(item, t, parts, i + 1);
                return t;
            }));
        }
    }

    public static bool IsReplacement(BsonDocument update) => update.ElementCount == 0 || !update.GetElement(0).Name.StartsWith('$');

    /// <summary>Applies update operators to a document in place.</summary>
    public static void ApplyUpdate(BsonDocument document, BsonDocument update, bool inserting)
    {
        foreach (var op in update)
        {
            foreach (var field in op.Value.AsBsonDocument)
            {
                if (field.Name == "_id" || field.Name.StartsWith("_id."))
                {
                    if (op.Name is "$set" or "$setOnInsert" && document.TryGetValue("_id", out var id) && Bson.Equal(id, field.Value))
                    {
                        continue;
                    }

                    if (!inserting)
                    {
                        throw new MongoStandInException(66, "ImmutableField", "Performing an update on the path '_id' would modify the immutable field '_id'");
                    }
                }

                switch (op.Name)
                {
                    case "$set":
                        Bson.Set(document, field.Name, field.Value);
                        break;
                    case "$setOnInsert":
                        if (inserting)
                        {
                            Bson.Set(document, field.Name, field.Value);
                        }

                        break;
                    case "$unset":
                        Bson.Remove(document, field.Name);
                        break;
                    case "$inc":
                    {
                        var existing = Bson.Resolve(document, field.Name).FirstOrDefault();
                        Bson.Set(document, field.Name, existing == null || existing.IsBsonNull ? field.Value : Expressions.Add(existing, field.Value));
                        break;
                    }
                    case "$push": case "$addToSet":
                    {
                        var existing = Bson.Resolve(document, field.Name).FirstOrDefault();
                        // A field holding a non-array is replaced by a new array, so $push to {a:
                        // 5} gives {a: [item]}. MongoDB fails because the field must be an array.
                        var array = existing as BsonArray ?? new BsonArray();
                        // $each is read, but $position, $slice and $sort beside it are ignored,
                        // though MongoDB's $push applies them.
                        var items = field.Value is BsonDocument each && each.Contains("$each") ? each["$each"].AsBsonArray.ToList() : [field.Value];
                        array.AddRange(items.Where(i => op.Name == "$push" || !array.Any(a => Bson.Equal(a, i))));
                        Bson.Set(document, field.Name, array);
                        break;
                    }
                    case "$currentDate":
                        Bson.Set(document, field.Name, new BsonDateTime(DateTime.UtcNow));
                        break;
                    // Other operators MongoDB supports, such as $mul, $min, $max, $rename, $pull
                    // and $pop, also land here and fail as unknown.
                    default:
                        throw new MongoStandInException(9, "FailedToParse", $"Unknown modifier: {op.Name}");
                }
            }
        }
    }

    /// <summary>The equality fields of a filter, the start of a document an upsert inserts.</summary>
    public static BsonDocument UpsertSeed(BsonDocument filter)
    {
        var seed = new BsonDocument();
        foreach (var element in filter)
        {
            if (element.Name == "$and")
            {
                foreach (var part in element.Value.AsBsonArray)
                {
                    seed.Merge(UpsertSeed(part.AsBsonDocument), true);
                }
            }
            else if (!element.Name.StartsWith('$'))
            {
                if (element.Value is BsonDocument d && d.ElementCount == 1 && d.GetElement(0).Name == "$eq")
                {
                    Bson.Set(seed, element.Name, d[0]);
                }
                else if (element.Value is not BsonDocument || !((BsonDocument)element.Value).GetElement(0).Name.StartsWith('$'))
                {
                    Bson.Set(seed, element.Name, element.Value);
                }
            }
        }

        return seed;
    }

    public static List<BsonDocument> Sort(IEnumerable<BsonDocument> documents, BsonDocument sort)
    {
        var list = documents.ToList();
        if (sort == null || sort.ElementCount == 0)
        {
            return list;
        }

        var keyed = list.Select((d, i) => (d, i)).ToList();
        keyed.Sort((x, y) =>
        {
            foreach (var key in sort)
            {
                // An array field is compared as a whole array, which ranks after numbers, strings
                // and documents. MongoDB instead sorts it by its smallest item ascending and its
                // largest descending.
                var a = Bson.Resolve(x.d, key.Name).FirstOrDefault() ?? BsonNull.Value;
                var b = Bson.Resolve(y.d, key.Name).FirstOrDefault() ?? BsonNull.Value;
                var c = Bson.Compare(a, b) * (key.Value.ToInt32() < 0 ? -1 : 1);
                if (c != 0)
                {
                    return c;
                }
            }

            return x.i.CompareTo(y.i);
        });
        return keyed.Select(i => i.d).ToList();
    }

    /// <summary>Runs an aggregation pipeline; from resolves the documents of a collection or view for $lookup.</summary>
    public static List<BsonDocument> Run(IEnumerable<BsonDocument> input, IEnumerable<BsonValue> stages, Func<string, List<BsonDocument>> from, Dictionary<string, BsonValue> variables = null)
    {
        var documents = input.ToList();
        foreach (var stage in stages.Select(i => i.AsBsonDocument))
        {
            var name = stage.GetElement(0).Name;
            var spec = stage[0];
            // Stages beyond these, such as $facet, $sample, $bucket, $sortByCount, $out and
            // $merge, get the unrecognized-stage error here, though MongoDB runs them.
            documents = name switch
            {
                "$match" => documents.Where(d => Matcher.Matches(d, spec.AsBsonDocument, variables)).ToList(),
                "$project" => documents.Select(d => Project(d, spec.AsBsonDocument, variables)).ToList(),
                "$addFields" or "$set" => documents.Select(d => AddFields(d, spec.AsBsonDocument, variables)).ToList(),
                "$unset" => documents.Select(d => Project(d, new BsonDocument((spec is BsonArray a ? a : [spec]).Select(i => new BsonElement(i.AsString, 0))))).ToList(),
                "$sort" => Sort(documents, spec.AsBsonDocument),
                "$skip" => documents.Skip(spec.ToInt32()).ToList(),
                "$limit" => documents.Take(spec.ToInt32()).ToList(),
                "$count" => documents.Count == 0 ? [] : [new BsonDocument(spec.AsString, documents.Count)],
                "$group" => Group(documents, spec.AsBsonDocument, variables),
                "$unwind" => Unwind(documents, spec),
                "$lookup" => documents.Select(d => Lookup(d, spec.AsBsonDocument, from, variables)).ToList(),
                "$replaceRoot" => documents.Select(d => Expressions.Evaluate(spec["newRoot"], d, variables).AsBsonDocument).ToList(),
                "$replaceWith" => documents.Select(d => Expressions.Evaluate(spec, d, variables).AsBsonDocument).ToList(),
                _ => throw new MongoStandInException(40324, "Location40324", $"Unrecognized pipeline stage name: '{name}'"),
            };
        }

        return documents;
    }

    private static BsonDocument AddFields(BsonDocument document, BsonDocument spec, Dictionary<string, BsonValue> variables)
    {
        var result = (BsonDocument)document.DeepClone();
        foreach (var element in spec)
        {
            var value = Expressions.Evaluate(element.Value, document, variables);
            if (value == null)
            {
                Bson.Remove(result, element.Name);
            }
            else
            {
                Bson.Set(result, element.Name, value);
            }
        }

        return result;
    }

    private static List<BsonDocument> Group(List<BsonDocument> documents, BsonDocument spec, Dictionary<string, BsonValue> variables)
    {
        var groups = new List<(BsonValue Key, List<BsonDocument> Items)>();
        foreach (var document in documents)
        {
            var key = Expressions.Evaluate(spec["_id"], document, variables) ?? BsonNull.Value;
            var group = groups.FirstOrDefault(i => Bson.Equal(i.Key, key));
            if (group.Items == null)
            {
                groups.Add(group = (key, []));
            }

            group.Items.Add(document);
        }

        return groups.Select(g =>
        {
            var result = new BsonDocument("_id", g.Key);
            foreach (var accumulator in spec.Where(i => i.Name != "_id"))
            {
                var op = accumulator.Value.AsBsonDocument.GetElement(0);
                var values = g.Items.Select(d => Expressions.Evaluate(op.Value, d, variables)).ToList();
                result[accumulator.Name] = op.Name switch
                {
                    "$first" => values.FirstOrDefault() ?? BsonNull.Value,
                    "$last" => values.LastOrDefault() ?? BsonNull.Value,
                    "$push" => new BsonArray(values.Where(i => i != null)),
                    "$addToSet" => new BsonArray(values.Where(i => i != null).DistinctBy(Bson.Key)),
                    "$count" => g.Items.Count,
                    _ => Expressions.Accumulate(op.Name, values.Where(i => i != null).ToList()),
                };
            }

            return result;
        }).ToList();
    }

    private static List<BsonDocument> Unwind(List<BsonDocument> documents, BsonValue spec)
    {
        var path = (spec is BsonDocument d ? d["path"].AsString : spec.AsString)[1..];
        // Other options, such as includeArrayIndex, are not read, unlike in MongoDB.
        var preserve = spec is BsonDocument o && o.GetValue("preserveNullAndEmptyArrays", false).ToBoolean();
        var result = new List<BsonDocument>();
        foreach (var document in documents)
        {
            var value = Bson.Resolve(document, path).FirstOrDefault();
            if (value is BsonArray array && array.Count > 0)
            {
                foreach (var item in array)
                {
                    var copy = (BsonDocument)document.DeepClone();
                    Bson.Set(copy, path, item);
                    result.Add(copy);
                }
            }
            else if (value is not null and not BsonNull and not BsonArray)
            {
                result.Add(document);
            }
            else if (preserve)
            {
                var copy = (BsonDocument)document.DeepClone();
                if (value is BsonArray)
                {
                    Bson.Remove(copy, path);
                }

                result.Add(copy);
            }
        }

        return result;
    }

    private static BsonDocument Lookup(BsonDocument document, BsonDocument spec, Func<string, List<BsonDocument>> from, Dictionary<string, BsonValue> variables)
    {
        IEnumerable<BsonDocument> foreign = from(spec["from"].AsString);
        var letVariables = variables;
        if (spec.TryGetValue("let", out var let))
        {
            letVariables = variables == null ? new() : new(variables);
            foreach (var element in let.AsBsonDocument)
            {
                letVariables[element.Name] = Expressions.Evaluate(element.Value, document, variables) ?? BsonNull.Value;
            }
        }

        if (spec.TryGetValue("localField", out var localField))
        {
            var locals = Bson.Resolve(document, localField.AsString).SelectMany(i => i is BsonArray a ? a.ToList() : [i ?? BsonNull.Value]).ToList();
            if (locals.Count == 0)
            {
                locals.Add(BsonNull.Value);
            }

            var foreignField = spec["foreignField"].AsString;
            foreign = foreign.Where(f => locals.Any(l => Matcher.MatchField(Bson.Resolve(f, foreignField), new BsonDocument("$eq", l)))).ToList();
        }

        if (spec.TryGetValue("pipeline", out var pipeline))
        {
            foreign = Run(foreign, pipeline.AsBsonArray, from, letVariables);
        }

        var result = (BsonDocument)document.DeepClone();
        Bson.Set(result, spec["as"].AsString, new BsonArray(foreign.Select(i => i.DeepClone())));
        return result;
    }
}
