/*
 * Creates lock managers on demand by passing the dependencies the factory was built with into each
 * TcpLockManager. As a result, every manager it returns shares one TcpConnectionManager,
 * correlation id provider, environment service and logger.
 */
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Locking;
using Serilog;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp
{
    public class LockManagerFactory : ILockManagerFactory
    {
        private readonly TcpConnectionManager _tcpConnectionManager;
        private readonly IXCorrelationIdProvider _iXCorrelationIdProvider;
        private readonly IEnvironmentService _environmentService;
        private readonly ILogger _logger;

        public LockManagerFactory(TcpConnectionManager tcpConnectionManager, IXCorrelationIdProvider iXCorrelationIdProvider, IEnvironmentService environmentService, ILogger logger) 
        {
            _tcpConnectionManager = tcpConnectionManager;
            _iXCorrelationIdProvider = iXCorrelationIdProvider;
            _environmentService = environmentService;
            _logger = logger;
        }

        public ILockManager BuildLockManager()
        {
            // Each call constructs a new instance, because the factory keeps no cache of managers.
            return new TcpLockManager(_tcpConnectionManager, _iXCorrelationIdProvider, _environmentService, _logger);
        }
    }
}
