/*
 * Carries limit, ordering, search and filter arguments for suggestion lookups, with no offset and
 * a default limit of 5. It also defines the id-and-name pair returned for each suggestion. Search
 * is escaped the same way as ListQuery.Search.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Queries;

public class SuggestionQuery
{
    private string _search;
    
    public SuggestionQuery(int limit, string order, string search, Dictionary<string, string[]> filter)
    {
        Limit = limit;
        Order = order;
        Search = search;
        Filter = filter;
    }

    /// <summary>
    /// Filter stays null with this constructor.
    /// </summary>
    public SuggestionQuery()
    {
        Limit = 5;
        Order = string.Empty;
        Search = string.Empty;
    }

    public int Limit { get; set; }
    public string Order { get; set; }

    public string Search
    {
        get => _search;
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Each % becomes \% and each _ becomes \_. Null or empty input becomes an empty
                // string.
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

public class SuggestionQueryItem
{
    public SuggestionQueryItem(Guid id, string name)
    {
        Id = id;
        Name = name;
    }

    public Guid Id { get; private set; }
    public string Name { get; private set; }
}
