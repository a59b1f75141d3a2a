/*
 * Typed column description that turns the text part of a filter into values of T for the filter
 * classes. ConvertToColumnType is the entry point: comma-separated input to IN and NOTIN goes
 * through ConvertListData and yields a List<object>, and anything else goes through ConvertData
 * and yields one value. Enums, nullable or not, come back as int to match the int and int? filters
 * built for enum columns. Unconvertible text gives null rather than an exception, and
 * PropertyFilter then drops that entry.
 */
using System.ComponentModel;
using Weltetor.Wildcat.Shared.Constants;
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.Filter;

public class ColumnDetails<T> : ColumnDetails
{
    /// <summary>
    /// Holds the inner type when T is Nullable&lt;&gt;, for example int for int?, and null
    /// otherwise. The enum, DateTime and Guid checks test both T and this field, so nullable
    /// columns take the same conversion paths.
    /// </summary>
    private readonly Type _underlyingNullableType;
    
    public ColumnDetails(string columnName, bool ignoreCase = false)
        : base(typeof(T), columnName, ignoreCase)
    {
        // Type could be Nullable<T>, we should check to see if there's a nullable type
        _underlyingNullableType = Nullable.GetUnderlyingType(typeof(T));
    }

    public override object ConvertToColumnType(FilterTypes filterType, string data)
    {
        TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(T));

        if (filterType == FilterTypes.IN ||
            filterType == FilterTypes.NOTIN)
        {
            // A single value given to IN or NOTIN, such as "3", is not an array and falls through
            // to ConvertData, so the filter receives one value. When the list path runs, its
            // result is returned even if it is null, without trying the single-value path.
            if (IsDataArray(data))
            {
                return ConvertListData(data);
            }
        }

        if (typeConverter.CanConvertFrom(typeof(string)))
        {
            return ConvertData(data);
        }

        return null;
    }

    
    /// <summary>
    /// The match is exact, so for T of int? a type of int does not match.
    /// </summary>
    public override bool IsCorrectType(Type type)
    {
        return type == typeof(T);
    }

    /// <summary>
    /// True only when there is at least one comma: "1,2" and "a," split into two parts, while "5"
    /// and the empty string give one.
    /// </summary>
    private static bool IsDataArray(string data)
    {
        return data.Split(",", StringSplitOptions.None).Length > 1;
    }

    private object ConvertListData(string data)
    {
        TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(T));

        //"1,2,3"
        List<string> tokens = data.Split(",", StringSplitOptions.None).ToList();

        if (tokens.Any())
        {
            List<object> list = new();
            // Each token is converted on its own, and one that throws FormatException or
            // ArgumentException is skipped. For an int column "1,x,3" yields [1, 3], and null is
            // returned only when no token converted.
            foreach (string token in tokens)
            {
                //convert string to type from auto converter
                if (typeConverter.CanConvertFrom(typeof(string)))
                {
                    try
                    {
                        // Enums, nullable ones too, are stored as int so they match the int (int?)
                        // filter types built for enum columns; an empty token of a nullable enum
                        // converts to null and is skipped.
                        if (typeof(T).IsEnum || _underlyingNullableType?.IsEnum == true)
                        {
                            if (typeConverter.ConvertFrom(token) is { } id)
                                list.Add((int)id);
                        }
                        else
                        {
                            T result = (T)typeConverter.ConvertFrom(token);
                            list.Add(result);
                        }
                    }
                    catch (FormatException)
                    {
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }

            if (list.Any())
            {
                return list;
            }
        }

        return null;
    }

    private object ConvertData(string data)
    {
        TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(T));
        try
        {
            // Checks run in order: enums first, then DateTime, then Guid columns whose name
            // contains SaleSourceId, and the general converter last.
            if (typeof(T).IsEnum ||
                _underlyingNullableType?.IsEnum == true)
            {
                return (int)typeConverter.ConvertFrom(data);
            }

            if (typeof(T) == typeof(DateTime) ||
                _underlyingNullableType == typeof(DateTime))
            {
                // DateTime.Parse uses the current culture, and a bad string ends in the null
                // return below.
                return DateTime.Parse(data);
            }

            if (ColumnName.Contains("SaleSourceId", StringComparison.OrdinalIgnoreCase) &&
                (typeof(T) == typeof(Guid) ||
                 _underlyingNullableType == typeof(Guid)))
            {
                // Known sale-source names map to the SaleSources ids regardless of case, so
                // "PosClient" gives SaleSources.POSClientId; any other text must parse as a Guid.
                return data.ToLower() switch
                {
                    "orderapp" => SaleSources.OrderAppId,
                    "orderweb" => SaleSources.OrderWebId,
                    "posclient" => SaleSources.POSClientId,
                    "expressclient" => SaleSources.ExpressClientId,
                    "deliverect" => SaleSources.DeliverectId,
                    _ => Guid.Parse(data)
                };
            }

            return typeConverter.ConvertFrom(data);
        }
        catch (FormatException)
        {
        }
        catch (ArgumentException)
        {
        }

        return null;
    }
}
