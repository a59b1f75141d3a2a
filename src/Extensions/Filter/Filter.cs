/*
 * Base for column filters and the factory that builds them. Create picks the generic filter class
 * for a FilterTypes value, closes it over the column's value type, and stamps the new filter with
 * its condition type and index. Each subclass renders a SQL fragment through Query that refers to
 * a parameter named by ParameterName, and it exposes the value for that parameter through
 * GetValue.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;
using Weltetor.Wildcat.Shared.Extensions.Filter.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.Filter;

public abstract class Filter
{
    /// <summary>
    /// When false, PropertyFilter adds further values of the same filter type to this instance
    /// instead of creating a new one.
    /// </summary>
    public abstract bool IsSingleValue { get; }

    public abstract bool UseValue { get; }

    protected Filter(FilterTypes type)
    {
        Type = type;
    }

    public FilterTypes Type { get; }

    public ConditionTypes ConditionType { get; private set; }

    /// <summary>
    /// The position of the originating value in the property's filter list, which keeps parameter
    /// names distinct.
    /// </summary>
    public int Index { get; private set; }
    
    /// <summary>
    /// Enum columns get filters over int (int? for nullable enums), matching the int values produced by conversion. Returns
    /// null for types with no filter here.
    /// </summary>
    /// <summary>
    /// The type a filter on a column of this type holds: int for an enum, int? for a nullable enum,
    /// else the column type.
    /// </summary>
    internal static Type ValueTypeFor(Type columnType) =>
        columnType.IsEnum ? typeof(int) : Nullable.GetUnderlyingType(columnType)?.IsEnum == true ? typeof(int?) : columnType;

    /// <summary>
    /// Through ValueTypeFor, a GT on an enum column becomes GreaterThanFilter&lt;int&gt; and an IN
    /// on a nullable enum column becomes InFilter&lt;int?&gt;. NULL and NOTNULL take no value type,
    /// and a FilterTypes value with no case here makes the method return null.
    /// </summary>
    public static Filter Create(FilterTypes type, ConditionTypes conditionType, ColumnDetails column, int index)
    {
        Filter filter = null;
        var valueType = ValueTypeFor(column.Type);
        switch (type)
        {
            case FilterTypes.GT:
                filter = (Filter)Activator.CreateInstance(typeof(GreaterThanFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.GTE:
                filter = (Filter)Activator.CreateInstance(typeof(GreaterThanOrEqualFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.HAS:
                filter = (Filter)Activator.CreateInstance(typeof(HasFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.BW:
                filter = (Filter)Activator.CreateInstance(typeof(BeginsWithFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.EW:
                filter = (Filter)Activator.CreateInstance(typeof(EndsWithFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.IN:
                filter = (Filter)Activator.CreateInstance(typeof(InFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.NOTIN:
                filter = (Filter)Activator.CreateInstance(typeof(NotInFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.LT:
                filter = (Filter)Activator.CreateInstance(typeof(LesserThanFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.LTE:
                filter = (Filter)Activator.CreateInstance(typeof(LesserThanOrEqualFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.AND:
                filter = (Filter)Activator.CreateInstance(typeof(BitwiseAndFilter<>).MakeGenericType(valueType));
                break;
            case FilterTypes.NULL:
                filter = new NullFilter();
                break;
            case FilterTypes.NOTNULL:
                filter = new NotNullFilter();
                break;
        }

        if (filter == null)
        {
            return null;
        }
        
        filter.Index = index;
        filter.ConditionType = conditionType;
        return filter;
    }
    
    /// <summary>
    /// For property "price", a GTE filter at index 2 is named "price_gte_2", so several filters on
    /// one property bind separate parameters.
    /// </summary>
    public string ParameterName(string propertyName) => $"{propertyName}_{this.Type.ToString().ToLower()}_{this.Index}";
    
    public Filter SetIndex(int index)
    {
        Index = index;
        return this;
    }

    public abstract string Query(string propertyName, string columnName);

    public abstract void SetValue(object value);

    public abstract void SetIgnoreCase(bool ignoreCase);

    public abstract object GetValue();

    public abstract Type GetValueType();
}
