/*
 * Represents one member of a company, with contact details, links to an identity user and a
 * customer, an invitation token with its expiry, and the owning company's id. All values are fixed
 * by the constructor.
 */
using System.Text.Json.Serialization;

using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies;

public class CompanyMember : IDto
{
    [JsonConstructor]
    public CompanyMember(Guid id, PersonalName name, string email, string phoneNumber, string department, Guid? identityUserId, Guid? customerId, bool isDeleted, string invitationToken, DateTime? tokenExpiryTime, Guid companyId)
    {
        Id = id;
        Name = name;
        Email = email;
        PhoneNumber = phoneNumber;
        Department = department;
        IdentityUserId = identityUserId;
        CustomerId = customerId;
        IsDeleted = isDeleted;
        InvitationToken = invitationToken;
        TokenExpiryTime = tokenExpiryTime;
        CompanyId = companyId;
    }
    
    public Guid Id { get; }
    public PersonalName Name { get; }
    public string Email { get; }
    public string PhoneNumber { get; }
    public string Department { get; }
    /// <summary>
    /// MemberCompanyDetail builds its MongoDB view from the collection named for this type, joining
    /// IdentityUserId and CompanyId to other collections.
    /// </summary>
    public Guid? IdentityUserId { get; }
    public Guid? CustomerId { get; }
    public bool IsDeleted { get; }
    public string InvitationToken { get; }
    public DateTime? TokenExpiryTime { get; }
    public Guid CompanyId { get; }
}
