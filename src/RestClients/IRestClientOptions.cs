/*
 * Holds the base host addresses used for test and live tenants.
 */
namespace Weltetor.Wildcat.Shared.RestClients;

public interface IRestClientOptions
{
    string TestHost { get; set; }
    string LiveHost { get; set; }
}
