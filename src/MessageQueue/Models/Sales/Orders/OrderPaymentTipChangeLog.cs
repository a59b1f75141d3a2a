/*
 * Records one change to a payment's tip: the amount as a Money value and the user, if known.
 * OrderPayment keeps these entries in its TipChangeLog list.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;

#region

using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

#endregion

[ProtoContract]
public class OrderPaymentTipChangeLog : IMessageQueueDto
{
    public OrderPaymentTipChangeLog(Money amount, Guid? tenantUserId, DateTime sourceModified)
    {
        Amount = amount;
        TenantUserId = tenantUserId;
    }

    public OrderPaymentTipChangeLog()
    { }

    [ProtoMember(1)]
    public Money Amount { get; set; }

    [ProtoMember(2)]
    public Guid? TenantUserId { get; set; }

    public Version GetDtoVersion() => new(1, 5);
}
