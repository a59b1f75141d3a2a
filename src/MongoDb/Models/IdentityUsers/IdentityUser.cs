/*
 * Models a user identity: personal name, email with its verification flag and token, optional
 * deletion and disable times, and the linked provider accounts. The class is declared for two
 * stores: a Redis copy whose time to live is 3600 seconds, which is one hour, and a MongoDB
 * collection, each with its own version string. All data comes through the JSON constructor, and
 * only ArchiveMetadata changes afterwards.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.IdentityUsers;

using System.Text.Json.Serialization;
using Abstractions;
using Authentication.Enums;
using Databases;
using Dtos;
using ValueObjects;

[DatabaseModelProperties(DatabaseType.Redis, CollectionName = "IdentityUser", TimeToLiveSeconds = 3600, Version = "1.0")]
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "IdentityUser", Version = "1.1")]
public class IdentityUser
        : IArchiveModel, ICacheableDto, IVersionableDto
{
        /// <summary>
        /// authentications is stored as given, so a null list stays null; no other argument is
        /// checked or defaulted either.
        /// </summary>
        [JsonConstructor]
        public IdentityUser(
                Guid id,
                DateTime created,
                DateTime modified,
                PersonalName name,
                EmailAddress email,
                bool emailVerified,
                string verificationToken,
                DateTime? tokenExpiryTime,
                DateTime? deleted,
                DateTime? disabled,
                IReadOnlyCollection<IdentityUserAuthentication> authentications)
        {
                Id = id;
                Created = created;
                Modified = modified;
                Name = name;
                Email = email;
                EmailVerified = emailVerified;
                VerificationToken = verificationToken;
                TokenExpiryTime = tokenExpiryTime;
                Deleted = deleted;
                Disabled = disabled;
                Authentications = authentications;
        }
        
        /// <summary>
        /// Leaves every property at its default: Guid.Empty for Id, DateTime.MinValue for the
        /// times, false for EmailVerified and null for the rest. Because it is private, it is
        /// reachable only from inside the class or through reflection.
        /// </summary>
        private IdentityUser()
        {
        }

        public Guid Id { get; }

        public DateTime Created { get; }

        public DateTime Modified { get; }


        public PersonalName Name { get; }

       
        public EmailAddress Email { get; }

        public bool EmailVerified { get; }

       
        public string VerificationToken { get; }

        
        public DateTime? TokenExpiryTime { get; }

       
        public DateTime? Deleted { get; }
        
        public DateTime? Disabled { get; }

       
        public IReadOnlyCollection<IdentityUserAuthentication> Authentications { get; }

        public IArchiveMetadata? ArchiveMetadata { get; set; }
}

/// <summary>
/// One linked provider account per entry, holding its own Id, the provider enum value and the
/// provider-side user id string.
/// </summary>
public class IdentityUserAuthentication(
        Guid id,
        AuthenticationProviders provider,
        string providerUserId) 
        : IDto
{
    public Guid Id { get; } = id;

    public AuthenticationProviders Provider { get; } = provider;

    public string ProviderUserId { get; } = providerUserId;
}
