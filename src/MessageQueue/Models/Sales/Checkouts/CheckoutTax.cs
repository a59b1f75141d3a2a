namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts
{
    using System;
    using Weltetor.Wildcat.Shared.ValueObjects;
    using Newtonsoft.Json;

    
    /// <summary>
    /// Carries no proto attributes, so only the JSON path describes it.
    /// </summary>
    public class CheckoutTax
    {
        [JsonConstructor]
        public CheckoutTax(Guid id, Guid taxId, TaxValue taxValue)
        {
            Id = id;
            TaxId = taxId;
            TaxValue = taxValue;
        }

        public Guid Id { get; set; }
        public Guid TaxId { get; set; }
        public TaxValue TaxValue { get; set; }
    }
}
