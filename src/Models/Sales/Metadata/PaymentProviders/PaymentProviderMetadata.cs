/*
 * Stores a payment provider's external identifier and refund identifier, and tags itself
 * "PaymentProvider". The three constructors allow both, one or neither to be known up front, and
 * the setters fill them in afterwards. Equals and GetHashCode use the same two strings, so equal
 * instances hash alike.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.PaymentProviders;

public class PaymentProviderMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public PaymentProviderMetadata(string externalIdentifier, string externalRefundIdentifier)
    {
        ExternalIdentifier = externalIdentifier;
        ExternalRefundIdentifier = externalRefundIdentifier;
    }

    public PaymentProviderMetadata(string externalIdentifier)
    {
        ExternalIdentifier = externalIdentifier;
    }

    /// <summary>
    /// Both identifiers stay null until the setters run.
    /// </summary>
    public PaymentProviderMetadata()
    {
    }

    public string ExternalIdentifier { get; private set; }
    public string ExternalRefundIdentifier { get; private set; }

    /// <summary>
    /// Accepts null, unlike SetExternalRefundIdentifier.
    /// </summary>
    public void SetExternalIdentifier(string externalIdentifier)
    {
        ExternalIdentifier = externalIdentifier;
    }

    /// <summary>
    /// Throws ArgumentNullException on null, so once set through here the refund identifier cannot
    /// be cleared. A null value can still come from the one-argument or parameterless constructor.
    /// </summary>
    public void SetExternalRefundIdentifier(string externalRefundIdentifier)
    {
        ExternalRefundIdentifier = externalRefundIdentifier ?? throw new ArgumentNullException(nameof(externalRefundIdentifier));
    }

    /// <summary>
    /// The ExternalIdentifier and ExternalRefundIdentifier of both objects are compared. A null
    /// identifier, as after the one-argument or parameterless constructor, equals only null.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return (obj is PaymentProviderMetadata paymentProviderMetadata) &&
            string.Equals(paymentProviderMetadata.ExternalIdentifier, ExternalIdentifier) &&
            string.Equals(paymentProviderMetadata.ExternalRefundIdentifier, ExternalRefundIdentifier);
    }

    /// <summary>
    /// HashCode.Combine accepts null strings, so instances with unset identifiers can be hashed.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(ExternalIdentifier, ExternalRefundIdentifier);
    }

    public string GetMetadataType()
    {
        return "PaymentProvider";
    }
}
