/*
 * Holds a customer record stored in MongoDB at version 1.4 and declared for Redis with a
 * TimeToLiveSeconds of 3600, both under the collection name Customer. The System.Text.Json
 * constructor sets every value once. The four child collections are copied into lists, so the
 * record never holds null there. Deleted, Disabled and the anonymous name are turned into flags
 * that are not serialized, and GetAddress picks one address by type priority.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Customers
{
    [DatabaseModelProperties(DatabaseType.Redis, CollectionName = "Customer", TimeToLiveSeconds = 3600, Version = "1.0")]
    [DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Customer", Version = "1.4")]
    public class Customer : IArchiveModel
    {
        [JsonConstructor]
        public Customer(Guid id,
                        DateTime created,
                        DateTime modified,
                        Guid identityUserId,
                        PersonalName name,
                        EmailAddress email,
                        LanguageCode languageCode,
                        string? telephoneNumber,
                        DateTime dateOfBirth,
                        GenderTypes gender,
                        DateTime? deleted,
                        DateTime? disabled,
                        bool companyCustomer,
                        Guid? saleSourceId,
                        IEnumerable<CustomerAddress> addresses,
                        IEnumerable<CustomerMessagingProvider> messagingProviders,
                        IEnumerable<CustomerSaleAllTime> saleAllTime,
                        IEnumerable<CustomerGuestGroup> guestGroups)
        {
            Id = id;
            Created = created;
            Modified = modified;
            IdentityUserId = identityUserId;
            Name = name;
            Email = email;
            LanguageCode = languageCode;
            TelephoneNumber = telephoneNumber;
            DateOfBirth = dateOfBirth;
            Gender = gender;
            Deleted = deleted;
            Disabled = disabled;
            CompanyCustomer = companyCustomer;
            SaleSourceId = saleSourceId;
            // ToList copies the caller's sequence, and ?? [] turns a null argument into an empty
            // list. A document without addresses therefore gives Addresses.Count 0 instead of a
            // null reference. The next three lines follow the same rule.
            Addresses = addresses?.ToList() ?? [];
            MessagingProviders = messagingProviders?.ToList() ?? [];
            SaleAllTime = saleAllTime?.ToList() ?? [];
            GuestGroups = guestGroups?.ToList() ?? [];
        }

        private Customer() { }

        public Guid Id { get; }

        public DateTime Created { get; }

        public DateTime Modified { get; }

        public Guid IdentityUserId { get; }

        public PersonalName Name { get; }

        public EmailAddress Email { get; }

        public string? TelephoneNumber { get; }

        public LanguageCode LanguageCode { get; }

        public DateTime DateOfBirth { get; }

        public GenderTypes Gender { get; }

        public DateTime? Deleted { get; }
        
        public DateTime? Disabled { get; }

        public IReadOnlyCollection<CustomerAddress> Addresses { get; }

        public IReadOnlyCollection<CustomerMessagingProvider> MessagingProviders { get; }

        public IReadOnlyCollection<CustomerSaleAllTime> SaleAllTime { get; }

        public bool CompanyCustomer { get; }

        public Guid? SaleSourceId { get; }

        public IReadOnlyCollection<CustomerGuestGroup> GuestGroups { get; }

        /// <summary>
        /// Derived from the Deleted timestamp and kept out of JSON, so it is never stored
        /// separately or out of step. Any value in Deleted, whatever the date, counts as deleted.
        /// </summary>
        [JsonIgnore]
        public bool IsDeleted => Deleted.HasValue;
        
        [JsonIgnore]
        public bool IsDisabled => Disabled.HasValue;
        
        /// <summary>
        /// True only when Name equals PersonalName.Anonymous. Like the two flags above, it is
        /// computed on each read and not written to JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsAnonymized => Name == PersonalName.Anonymous;

        public IArchiveMetadata? ArchiveMetadata { get; set; }
        
        /// <summary>
        /// Ranks Home 0, Work 1 and every other type 2, and OrderBy is stable, so equal ranks keep
        /// their stored order. For [Work A, Other B, Home C] it returns C's address through CopyOf,
        /// and for [Other B, Work A] it returns A's. With no addresses it returns Address.Unknown.
        /// </summary>
        public Address GetAddress() => Addresses
                                       .OrderBy(a => a.AddressType switch
                                       {
                                           AddressTypes.Home => 0,
                                           AddressTypes.Work => 1,
                                           _ => 2
                                       })
                                       .FirstOrDefault()?.Address.CopyOf() ?? Address.Unknown;
    }
}
