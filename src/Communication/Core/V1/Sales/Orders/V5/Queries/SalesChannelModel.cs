/*
 * Identifies the sales channel an order came through: an optional numeric id and name, plus the
 * order's id within that channel. That channel order id is the only non-nullable field and is kept
 * as a string.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class SalesChannelModel
{
    public SalesChannelModel(int? channelId, string? channelName, string channelOrderId)
    {
        ChannelId = channelId;
        ChannelName = channelName;
        ChannelOrderId = channelOrderId;
    }
    
    private SalesChannelModel() { }
    
    [ProtoMember(1)]
    public int? ChannelId { get; private set; }
    
    [ProtoMember(2)]
    public string? ChannelName { get; private set; }
    
    [ProtoMember(3)]
    public string ChannelOrderId { get; private set; }
}
