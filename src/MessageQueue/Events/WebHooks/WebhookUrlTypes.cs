/*
 * Unknown is 0 and OrderCreated is 1. The later members count up implicitly to CheckDeleted at 15,
 * so inserting a member mid-list renumbers every member after it.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Events.WebHooks;

public enum WebhookUrlTypes
{
    Unknown = 0,
    OrderCreated = 1,
    OrderedRefunded,
    ProductCreated,
    ProductDeleted,
    ProductUpdated,
    VoucherBasisPublished,
    TicketStatusUpdated,
    CustomerAddedToOutlet,
    CheckCreated,
    CheckPaid,
    CheckFullyPaid,
    CheckMoved,
    OrderUpdated,
    CheckUpdated,
    CheckDeleted
}
