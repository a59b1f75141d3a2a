/*
 * Connection settings shared by the gRPC clients: the host address, the Basic-auth user name and
 * password, and a timeout value.
 */
namespace Weltetor.Wildcat.Shared.Communication
{
    public abstract class BaseClientOptions
    {
        public string Host { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public double TimeOut { get; set; }
    }
}
