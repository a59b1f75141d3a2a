/*
 * Configuration type for the voucher client, with no members beyond BaseClientOptions.
 */
namespace Weltetor.Wildcat.Shared.Communication.Voucher
{
    public class ClientOptions : BaseClientOptions
    {
    }
}
