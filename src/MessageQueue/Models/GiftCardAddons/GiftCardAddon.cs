/*
 * Carries a gift card addon for one outlet of a tenant over the queue as version 1.0, with an
 * optional banner image id.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.GiftCardAddons;

[ProtoContract]
public class GiftCardAddon : IMessageQueueDto
{
    
    /// <summary>
    /// The setters are private, so both JSON libraries set values through this constructor, which
    /// is marked for each of them. protobuf-net writes the tagged properties directly.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor] 
    [System.Text.Json.Serialization.JsonConstructor]
    public GiftCardAddon(Guid id, Guid outletId, Guid tenantId, Guid? bannerImageId)
    {
        Id = id;
        OutletId = outletId;
        TenantId = tenantId;
        BannerImageId = bannerImageId;
    }
    
    public GiftCardAddon()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid TenantId { get; private set; }

    [ProtoMember(4)]
    public Guid? BannerImageId { get; private set; }

    public Version GetDtoVersion() => new(1, 0);
}
