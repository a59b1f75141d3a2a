/*
 * FrontCounter is 0 and therefore the default; Kitchen is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TicketFlowSectionTypes
{
  FrontCounter,
  Kitchen
}
