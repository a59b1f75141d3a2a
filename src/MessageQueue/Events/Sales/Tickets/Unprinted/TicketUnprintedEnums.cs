/*
 * Four enums for unprinted ticket records: actor source, reason, origin and status. Each member
 * has an explicit value, so reordering members leaves the stored numbers unchanged.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Tickets.Unprinted;

public enum TicketUnprintedActorSources
{
    Sysadmin = 0,
    Api      = 1,
    System   = 2,
}

public enum TicketUnprintedReasons
{
    NoPosAtOutlet    = 0,
    NoPosActivity    = 1,
    NotClaimed       = 2,
    PrinterFailed    = 3,
}

public enum TicketUnprintedSources
{
    Check              = 0,
    Checkout           = 1,
    CollectionTicket   = 2,
    ScheduledPreOrder  = 3,
}

/// <summary>
/// Six statuses numbered 0 to 5; Open is the default value.
/// </summary>
public enum TicketUnprintedStatuses
{
    Open               = 0,
    ReprintRequested   = 1,
    Reprinted          = 2,
    ReprintFailed      = 3,
    Handled            = 4,
    Investigating      = 5,
}
