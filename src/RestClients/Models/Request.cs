/*
 * Base for outgoing request bodies, carrying the tenant type that selects the host and the HTTP
 * method, both kept out of the Newtonsoft JSON body.
 */
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using RestSharp;

namespace Weltetor.Wildcat.Shared.RestClients.Models;

#nullable enable
public abstract class Request
{
    protected Request(TenantTypes type, Method method)
    {
        Type = type;
        Method = method;
    }

    [JsonIgnore]
    public TenantTypes Type { get; }

    [JsonIgnore]
    public Method Method { get; }
}
#nullable disable
