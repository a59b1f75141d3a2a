/*
 * Base for outgoing bodies: Type picks the host and Method the HTTP verb. Both are kept out of
 * JSON.
 */
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using RestSharp;

namespace Weltetor.Wildcat.Shared.Clients.Models;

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
