using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// When enabled, invoice sales will be included in the standard Z report in addition to being part of the Z invoice report.
/// </summary>
[ProtoContract]
public class InvoiceSalesInStandardZReport : ValueObject<InvoiceSalesInStandardZReport>
{
    /// <summary>
    /// Turning the setting off stamps the current UTC time; turning it on clears the stamp.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public InvoiceSalesInStandardZReport(bool enabled)
    {
        Enabled = enabled;
        if (!enabled)
        {
            DisabledTimestamp = DateTime.UtcNow;
        }
        else
        {
            DisabledTimestamp = null;
        }
    }

    /// <summary>
    /// Protobuf restores the stored timestamp through this constructor; JSON uses the marked one and
    /// then sets DisabledTimestamp.
    /// </summary>
    private InvoiceSalesInStandardZReport() {}

    [ProtoMember(1)]
    public bool Enabled { get; private set; }

    [ProtoMember(2)]
    [Newtonsoft.Json.JsonProperty]
    [System.Text.Json.Serialization.JsonInclude]
    public DateTime? DisabledTimestamp { get; private set; }

    public override InvoiceSalesInStandardZReport CopyOf()
    {
        // The copy is built through the constructor and then keeps the source's timestamp, so it
        // is equal to its source.
        return new InvoiceSalesInStandardZReport(Enabled) { DisabledTimestamp = DisabledTimestamp };
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Enabled;
        yield return DisabledTimestamp;
    }
}
