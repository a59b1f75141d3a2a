/*
 * Records an integration payment's amount, tip, external reference and optional external
 * timestamp, all set once by the constructor because the setters are private. Equals is not
 * overridden, so two instances compare by reference.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.IntegrationPayment;

public class IntegrationPaymentMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public IntegrationPaymentMetadata(
        Money paymentAmount,
        Money tipAmount,
        string externalReference,
        DateTime? externalTimeStamp)
    {
        PaymentAmount = paymentAmount;
        TipAmount = tipAmount;
        ExternalReference = externalReference;
        ExternalTimeStamp = externalTimeStamp;
    }

    public Money PaymentAmount { get; private set; }
    public Money TipAmount { get; private set; }
    public string ExternalReference { get; private set; }
    public DateTime? ExternalTimeStamp { get; private set; }

    public string GetMetadataType()
    {
        return "IntegrationPayment";
    }
}
