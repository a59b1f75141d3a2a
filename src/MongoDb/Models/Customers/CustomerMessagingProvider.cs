/*
 * Records one messaging channel of a Customer, held in Customer.MessagingProviders. Each entry has
 * an external identifier and an app id under a type from MessagingProviderTypes. The
 * Newtonsoft.Json constructor sets all values once, and no property can change afterwards.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Models.Users.Customers;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Customers;

public class CustomerMessagingProvider : IDto
{
    [JsonConstructor]
    public CustomerMessagingProvider(Guid id,
                                     DateTime created,
                                     DateTime modified,
                                     string externalIdentifier,
                                     string appId,
                                     MessagingProviderTypes type)
    {
        Id = id;
        Created = created;
        Modified = modified;
        ExternalIdentifier = externalIdentifier;
        AppId = appId;
        Type = type;
    }

    public Guid Id { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    /// <summary>
    /// Stored as given, since the constructor checks for neither null nor empty.
    /// </summary>
    public string ExternalIdentifier { get; }

    public string AppId { get; }

    public MessagingProviderTypes Type { get; }
}
