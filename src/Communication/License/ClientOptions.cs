/*
 * Separate options type for the License namespace; it inherits every setting from
 * BaseClientOptions and adds none.
 */
namespace Weltetor.Wildcat.Shared.Communication.License
{
    public class ClientOptions : BaseClientOptions
    {
    }
}
