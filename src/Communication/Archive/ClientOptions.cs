/*
 * Archive client settings; every member, such as TimeOut, is inherited from BaseClientOptions.
 */
namespace Weltetor.Wildcat.Shared.Communication.Archive;

public class ClientOptions : BaseClientOptions
{
}
