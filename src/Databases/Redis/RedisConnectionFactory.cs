/*
 * Lazily builds one RedisConnection on the first CreateConnection call and returns that same
 * instance on later calls, whatever options they pass. The configuration takes a single endpoint,
 * the password and the SSL flag. It sets AbortOnConnectFail to false and passes client logging to
 * the Microsoft logger factory when one is supplied. The root key comes from the environment: the
 * machine name in development and the environment name elsewhere, followed by the service group
 * name or, if that is missing, the service name. Dispose disposes the cached connection and
 * forgets it.
 */
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Logging;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis;

public sealed class RedisConnectionFactory : IRedisConnectionFactory
{
    private readonly Serilog.ILogger _logger;
    private readonly IEnvironmentService _environmentService;
    private readonly ILoggerFactory? _loggerFactory;
    private IRedisConnection? _redisConnection;
    
    public RedisConnectionFactory(Serilog.ILogger logger, IEnvironmentService environmentService, ILoggerFactory? loggerFactory)
    {
        _logger = logger;
        _environmentService = environmentService;
        _loggerFactory = loggerFactory;
    }
    
    public IRedisConnection CreateConnection(RedisConnectionOptions redisConnectionOptions)
    {
        if (redisConnectionOptions is null)
        {
            throw new ArgumentNullException(nameof(redisConnectionOptions));
        }
        
        if (_redisConnection is not null)
        {
            return _redisConnection;
        }

        var serviceOptions = new StackExchange.Redis.ConfigurationOptions
        {
            EndPoints = { redisConnectionOptions.Address },
            Password = redisConnectionOptions.Password,
            Ssl = redisConnectionOptions.UseSSL,
            AbortOnConnectFail = false,
            LoggerFactory = _loggerFactory is null ? null : new RedisClientLoggerFactory(_loggerFactory),
            KeepAlive = 30 // Send keep-alive messages every 30 seconds
        };

        // If the environment is development, use the machine name in the root key to ensure it's different to other devs redis keys
        string rootKey;
        // A null or empty environment name counts as development. For example, EnvironmentName
        // Production with no group and ServiceName Orders gives the root key Production:Orders:.
        if (string.IsNullOrEmpty(_environmentService.EnvironmentName) || string.Equals(_environmentService.EnvironmentName, "Develop", StringComparison.OrdinalIgnoreCase)  || string.Equals(_environmentService.EnvironmentName, "Development", StringComparison.OrdinalIgnoreCase))
        {
            rootKey = Environment.MachineName + ":" + (_environmentService.ServiceGroupName ?? _environmentService.ServiceName) + ":";
        }
        else
        {
            rootKey = _environmentService.EnvironmentName + ":" + (_environmentService.ServiceGroupName ?? _environmentService.ServiceName) + ":";
        }
        
        _redisConnection = new RedisConnection(serviceOptions, rootKey, _logger);
        return _redisConnection;
    }

    public void Dispose()
    {
        _redisConnection?.Dispose();
        // Clearing the field lets a later CreateConnection build a new connection.
        _redisConnection = null;
        
        GC.SuppressFinalize(this);
    }
}
