/*
 * Options type for the Notification namespace; SmsClient reads its TimeOut as a number of seconds.
 */
namespace Weltetor.Wildcat.Shared.Communication.Notification;

public class ClientOptions : BaseClientOptions
{

}
