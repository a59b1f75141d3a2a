/*
 * Pairs how tipping is shown in the point of sale with which amount a tip reduces. Update
 * overwrites both fields in place from another instance, so every holder of a shared instance sees
 * the change.
 */
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
///     A class indicating where and how the society wants to display tipping in POS
/// </summary>
[ProtoContract]
public class TipSettings : ValueObject<TipSettings>
{
    [JsonConstructorAttribute]
    [System.Text.Json.Serialization.JsonConstructor]
    public TipSettings(ShowTipAs showTipAs, ReduceAmountOn reduceAmountOn)
    {
        ShowTipAs = showTipAs;
        ReduceAmountOn = reduceAmountOn;
    }

    private TipSettings()
    {
    }

    [ProtoMember(1)] public ShowTipAs ShowTipAs { get; private set; }

    [ProtoMember(2)] public ReduceAmountOn ReduceAmountOn { get; private set; }

    public override TipSettings CopyOf() => new(ShowTipAs, ReduceAmountOn);

    /// <summary>
    /// A null argument throws NullReferenceException on the first read.
    /// </summary>
    public void Update(TipSettings tipSettings)
    {
        ShowTipAs = tipSettings.ShowTipAs;
        ReduceAmountOn = tipSettings.ReduceAmountOn;
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return ShowTipAs;
        yield return ReduceAmountOn;
    }
}
