/*
 * Holds the same id pair as an immutable DTO, built only through the constructor that
 * System.Text.Json binds by parameter name.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies {
    public class CompanyGuestGroup : IDto {
        [JsonConstructor]
        public CompanyGuestGroup(Guid id, Guid guestGroupId) {
            Id = id;
            GuestGroupId = guestGroupId;
        }

        public Guid Id { get; }
        public Guid GuestGroupId { get; }
    }
}
