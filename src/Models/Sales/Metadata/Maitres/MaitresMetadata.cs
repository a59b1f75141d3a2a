/*
 * Links a sale to a Maitres customer with an optional check-in time. The constructor routes
 * through SetCheckedIn and SetCustomerInfo, so those setters are the only places either value is
 * assigned. GetMetadataType tags it "Maitres".
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Maitres;

public class MaitresMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public MaitresMetadata(DateTime? checkedIn, MaitresCustomerInfo customerInfo)
    {
        SetCheckedIn(checkedIn);
        SetCustomerInfo(customerInfo);
    }

    public DateTime? CheckedIn { get; private set; }
    public MaitresCustomerInfo CustomerInfo { get; private set; }

    /// <summary>
    /// Two null check-in times are equal through Nullable equality. Customers are compared field by
    /// field by MaitresCustomerInfo.Equals.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is MaitresMetadata maitresMetadata &&
            maitresMetadata.CheckedIn.Equals(CheckedIn) &&
            maitresMetadata.CustomerInfo.Equals(CustomerInfo);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public string GetMetadataType()
    {
        return "Maitres";
    }

    public void SetCheckedIn(DateTime? checkedIn)
    {
        CheckedIn = checkedIn;
    }

    public void SetCustomerInfo(MaitresCustomerInfo customerInfo)
    {
        CustomerInfo = customerInfo;
    }
}
