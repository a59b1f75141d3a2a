/*
 * Successful response adding an optional purchase confirmation string and the order's Guid on tags
 * 2 and 3; ResultType comes from SuccessfulDto.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs.Loyalty.Como;

[ProtoContract]
public class ComoSuccessfulDto : SuccessfulDto
{
    public ComoSuccessfulDto(string? purchaseConfirmation, Guid orderId)
    {
        PurchaseConfirmation = purchaseConfirmation;
        OrderId = orderId;
    }

    private ComoSuccessfulDto() { }

    [ProtoMember(2)]
    public string? PurchaseConfirmation { get; private set; }

    [ProtoMember(3)]
    public Guid OrderId { get; private set; }
}
