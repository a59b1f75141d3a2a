/*
 * Links a tax identifier to the tax value it used. An empty identifier raises BadRequestException
 * and a null tax value raises ArgumentNullException. CopyOf also copies the tax value, and
 * equality covers both fields.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class UsedTax : ValueObject<UsedTax>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public UsedTax(Guid taxId, TaxValue taxValue)
    {
        TaxId = taxId == Guid.Empty ? throw new BadRequestException(nameof(taxId)) : taxId;
        TaxValue = taxValue ?? throw new ArgumentNullException(nameof(taxValue));
    }

    private UsedTax()
    {
    }

    [ProtoMember(1)] public Guid TaxId { get; private set; }

    [ProtoMember(2)] public TaxValue TaxValue { get; private set; }

    public override UsedTax CopyOf() => new UsedTax(TaxId, TaxValue.CopyOf());

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return TaxId;
        yield return TaxValue;
    }
}
