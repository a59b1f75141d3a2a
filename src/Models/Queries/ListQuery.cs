/*
 * Carries paging, ordering, search and filter arguments for list requests. It also defines a
 * generic response that holds the returned items and a count. The parameterless constructor gives
 * offset 0, limit 100, and empty order and search, and it leaves Filter null.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Queries;

public class ListQuery
{

    private string _search;
    
    public ListQuery(int offset, int limit, string order, string search, Dictionary<string, string[]> filter)
    {
        Offset = offset;
        Limit = limit;
        Order = order;
        Search = search;
        Filter = filter;
    }

    public ListQuery()
    {
        Offset = 0;
        Limit = 100;
        Order = string.Empty;
        Search = string.Empty;
    }

    public int Offset { get; set; }
    public int Limit { get; set; }
    public string Order { get; set; }

    public string Search
    {
        get => _search;
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Puts a backslash before every % and _ so they can match literally where they
                // would act as wildcards. For example, "50%_off" is stored as "50\%\_off". Null or
                // empty input becomes an empty string, never null.
                _search = value.Replace("%","\\%").Replace("_","\\_");
            }
            else
            {
                _search = string.Empty;
            }
        }
    }
    public Dictionary<string, string[]> Filter { get; set; }
}

public class ListQueryResponse<T>
{
    public ListQueryResponse()
    {
        Items = new List<T>();
    }
    /// <summary>
    /// Count is stored as given and is not derived from Items.
    /// </summary>
    public ListQueryResponse(List<T> items, int count)
    {
        Items = items;
        Count = count;
    }
    public List<T> Items { get; set; }
    public int Count { get; set; }
}
