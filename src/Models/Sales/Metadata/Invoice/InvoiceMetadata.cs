/*
 * Wraps a single invoice order type and tags itself "Invoice". Equals and GetHashCode both use
 * only that value, so instances with the same type are equal and hash alike.
 */
using Weltetor.Wildcat.Shared.Enums;
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Invoice;

public class InvoiceMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public InvoiceMetadata(
        InvoiceOrderTypes invoiceOrderType)
    {
        InvoiceOrderType = invoiceOrderType;
    }

    public InvoiceOrderTypes InvoiceOrderType { get; }

    public override int GetHashCode()
    {
        return InvoiceOrderType.GetHashCode();
    }

    /// <summary>
    /// A null argument or one of another type gives false.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return (obj is InvoiceMetadata invoiceMetadata) && 
            invoiceMetadata.InvoiceOrderType.Equals(InvoiceOrderType);
    }

    public string GetMetadataType()
    {
        return "Invoice";
    }
}
