/*
 * Describes a member of a company as an immutable record stored in MongoDB, and also declared for
 * Redis with a TimeToLiveSeconds of 3600. Both declarations use the collection name CompanyMember
 * at version 1.0. Every property except ArchiveMetadata is get-only and set once by the
 * constructor, which both Newtonsoft.Json and System.Text.Json are pointed at.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.CompanyMembers
{
    [DatabaseModelProperties(DatabaseType.Redis, CollectionName = "CompanyMember", TimeToLiveSeconds = 3600, Version = "1.0")]
    [DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "CompanyMember", Version = "1.0")]
    public class CompanyMember : IArchiveModel
    {
        /// <summary>
        /// Both attributes are needed because each serializer only honours its own. Parameters bind
        /// to properties by name, so renaming a parameter without its property breaks
        /// deserialization.
        /// </summary>
        [JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public CompanyMember(Guid id,
                             PersonalName name,
                             string email,
                             string phoneNumber,
                             string department,
                             Guid? identityUserId,
                             Guid? customerId,
                             bool isDeleted,
                             Guid companyId)
        {
            Id = id;
            Name = name;
            Email = email;
            PhoneNumber = phoneNumber;
            Department = department;
            IdentityUserId = identityUserId;
            CustomerId = customerId;
            IsDeleted = isDeleted;
            CompanyId = companyId;
        }

        /// <summary>
        /// Leaves every property at its default value, for example Id as Guid.Empty and IsDeleted
        /// as false.
        /// </summary>
        private CompanyMember() { }
        
        public Guid Id { get; }

        public PersonalName Name { get; }

        public string Email { get; }

        public string PhoneNumber { get; }

        public string Department { get; }

        public Guid? IdentityUserId { get; }

        public Guid? CustomerId { get; }

        public bool IsDeleted { get; }

        public Guid CompanyId { get; }
    
        /// <summary>
        /// The only settable member, so archive details can be attached after construction.
        /// </summary>
        public IArchiveMetadata? ArchiveMetadata { get; set; }
    }
}
