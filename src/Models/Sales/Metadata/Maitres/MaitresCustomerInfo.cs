/*
 * A fixed snapshot of a Maitres customer: numeric id, creation time, image URL, discount and
 * loyalty level as strings, and contact and name fields, all set once through the JSON
 * constructor. MaitresMetadata relies on its Equals to compare customers.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Maitres;

public class MaitresCustomerInfo
{
    [Newtonsoft.Json.JsonConstructor]
    public MaitresCustomerInfo(int id,
        DateTime createdAt,
        string imageUrl,
        string discount,
        string loyaltyLevel,
        string email,
        string firstName,
        string lastName,
        string phoneNumber)
    {
        Id = id;
        CreatedAt = createdAt;
        ImageUrl = imageUrl;
        Discount = discount;
        LoyaltyLevel = loyaltyLevel;
        Email = email;
        FirstName = firstName;
        LastName = lastName;
        PhoneNumber = phoneNumber;
    }

    public int Id { get; }
    public DateTime CreatedAt { get; }
    public string ImageUrl { get; }
    public string Discount { get; }
    public string LoyaltyLevel { get; }
    public string Email { get; }
    public string FirstName { get; }
    public string LastName { get; }
    public string PhoneNumber { get; }

    /// <summary>
    /// Email is compared ordinally ignoring case, so addresses that differ only in letter case
    /// match. Every other string must match exactly. DateTime equality compares ticks and ignores
    /// Kind. The argument's strings are dereferenced, so a null field on it throws
    /// NullReferenceException.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return (obj is MaitresCustomerInfo maitresCustomerInfo) &&
            maitresCustomerInfo.Id.Equals(Id) &&
            maitresCustomerInfo.CreatedAt.Equals(CreatedAt) &&
            maitresCustomerInfo.ImageUrl.Equals(ImageUrl) &&
            maitresCustomerInfo.Discount.Equals(Discount) &&
            maitresCustomerInfo.LoyaltyLevel.Equals(LoyaltyLevel) &&
            maitresCustomerInfo.Email.Equals(Email, StringComparison.OrdinalIgnoreCase) &&
            maitresCustomerInfo.FirstName.Equals(FirstName) &&
            maitresCustomerInfo.LastName.Equals(LastName) &&
            maitresCustomerInfo.PhoneNumber.Equals(PhoneNumber);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
