/*
 * Separate options type for the StarCloud namespace, inheriting all of BaseClientOptions
 * unchanged.
 */
namespace Weltetor.Wildcat.Shared.Communication.StarCloud
{
    public class ClientOptions : BaseClientOptions
    {
    }
}
