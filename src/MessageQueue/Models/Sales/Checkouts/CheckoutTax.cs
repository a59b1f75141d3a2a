namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts
{
    using System;
    using Weltetor.Wildcat.Shared.ValueObjects;
    using Newtonsoft.Json;
    using ProtoBuf;

    
    /// <summary>
    /// Contract for one tax on a checkout item or add-on. JSON creates it only through the marked constructor.
    /// </summary>
    [ProtoContract]
    public class CheckoutTax
    {
        [JsonConstructor]
        public CheckoutTax(Guid id, Guid taxId, TaxValue taxValue)
        {
            Id = id;
            TaxId = taxId;
            TaxValue = taxValue;
        }

        // ReSharper disable once UnusedMember.Local
        private CheckoutTax()
        {
        }

        [ProtoMember(1)] public Guid Id { get; set; }
        [ProtoMember(2)] public Guid TaxId { get; set; }
        [ProtoMember(3)] public TaxValue TaxValue { get; set; }
    }
}
