/*
 * Integration client settings: every member comes from BaseClientOptions unchanged.
 */
namespace Weltetor.Wildcat.Shared.Communication.Integration;

public class ClientOptions : BaseClientOptions
{
    public ClientOptions()
    {
    }
}
