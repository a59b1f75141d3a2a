/*
 * Event wrapping a created gift card add-on. It reports its own DTO version 1.0 plus the add-on
 * model's version as its only sub-version.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Models.GiftCardAddons;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.GiftCardAddons;

[ProtoContract]
public class GiftCardAddOnCreatedEvent : BaseEvent
{
    /// <summary>
    /// Both Newtonsoft.Json and System.Text.Json are pointed at this constructor.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GiftCardAddOnCreatedEvent(GiftCardAddon giftCardAddon)
    {
        GiftCardAddon = giftCardAddon;
    }

    private GiftCardAddOnCreatedEvent() { }

    [ProtoMember(1)]
    public GiftCardAddon GiftCardAddon { get; private set; }

    public override Version GetDtoVersion() => new Version(1, 0);

    protected override IEnumerable<Version> GetSubVersions()
    {
        // The sub-version is read from the wrapped add-on when the sequence is enumerated, not
        // when this method is called.
        yield return GiftCardAddon.GetDtoVersion();
    }
}
