/*
 * Gives reservation clients their own options type, adding nothing to BaseClientOptions.
 */
namespace Weltetor.Wildcat.Shared.Communication.Reservation;

public class ClientOptions : BaseClientOptions
{
}
