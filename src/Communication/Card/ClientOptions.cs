/*
 * Card client options: an empty subclass that inherits all its settings from BaseClientOptions.
 */
namespace Weltetor.Wildcat.Shared.Communication.Card
{
    public class ClientOptions : BaseClientOptions
    {
        public ClientOptions()
        {

        }
    }
}
