/*
 * Base hosts used for test and for live tenant requests.
 */
namespace Weltetor.Wildcat.Shared.Clients;

public interface IRestClientOptions
{
    string TestHost { get; set; }
    string LiveHost { get; set; }

}
