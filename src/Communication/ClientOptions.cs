/*
 * Holds a client's connection settings: host, login credentials, a general timeout and a separate
 * terminal request timeout.
 */
namespace Weltetor.Wildcat.Shared.Communication
{
    public class ClientOptions
    {
        public string Host { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public double TimeOut { get; set; }
        public double AdyenTerminalRequestTimeOut { get; set; }
    }
}
